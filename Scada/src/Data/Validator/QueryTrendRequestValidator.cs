/*
 * Validates a trend query: Cnls must be a non-empty list and Mode must be a defined enum value.
 * Range mode also needs a start time earlier than its end time, and Recent mode needs a positive
 * Duration. Rules inside a When block apply only to that Mode.
 */
using FluentValidation;
using Scada.Data.Dto.DataQuery;

namespace Scada.Data.Validator;

public class QueryTrendRequestValidator : AbstractValidator<QueryTrendRequest>
{
    public QueryTrendRequestValidator()
    {
        // Cascade stops at a failed NotNull, so a missing list gives only that error.
        RuleFor(x => x.Cnls)
            .Cascade(CascadeMode.Stop)
            .NotNull()
            .WithMessage("Cnls cannot be null.")
            .Must(x => x.Count > 0)
            .WithMessage("Cnls must contain at least one channel.");

        RuleFor(x => x.Mode)
            .IsInEnum()
            .WithMessage("Mode is invalid.");

        When(x => x.Mode == QueryMode.Range, () =>
        {
            RuleFor(x => x.TimeStart)
                .NotNull()
                .WithMessage("TimeStart is required when Mode is Range.");
            
            RuleFor(x => x.TimeEnd)
                .NotNull()
                .WithMessage("TimeEnd is required when Mode is Range.");

            // The ordering check runs only when both times are present, so a missing time reports
            // just its own NotNull error and no ordering error.
            RuleFor(x => x)
                .Must(x => x.TimeEnd > x.TimeStart)
                .When(x => x.TimeStart.HasValue && x.TimeEnd.HasValue)
                .WithMessage("TimeEnd must be later than TimeStart when Mode is Range.");
        });

        When(x => x.Mode == QueryMode.Recent, () =>
        {
            // GreaterThan(0) rejects a Duration of 0 and accepts 1.
            RuleFor(x => x.Duration)
                .NotNull()
                .WithMessage("Duration is required when Mode is Recent.")
                .GreaterThan(0)
                .WithMessage("Duration must be greater than 0 when Mode is Recent.");
        });
    }
}
