/*
 * Validates a QueryCalculateRequest with FluentValidation. The channel list must be non-empty,
 * with each entry non-empty and at least five characters long, and Mode must be a defined enum
 * value. Mode-specific fields are checked only inside the When blocks: Range mode needs both times
 * with TimeEnd later, and Recent mode needs a positive Duration.
 */
using FluentValidation;
using Scada.Data.Dto.DataQuery;

namespace Scada.Data.Validator;

public class QueryCalculateRequestValidator : AbstractValidator<QueryCalculateRequest>
{
    public QueryCalculateRequestValidator()
    {
        // 通用验证: Cnls 不能为空
        RuleFor(x => x.Cnls)
            .NotEmpty().WithMessage("Cnls (channel and calculation item list) cannot be null or empty.");

        RuleForEach(x => x.Cnls)
            .NotEmpty().WithMessage("Channel code cannot be empty.")
            .MinimumLength(5).WithMessage("Channel code must end with Like '.MAX', '.MIN', etc."); // 举例校验

        // 模式验证: QueryMode 不能为非法值
        RuleFor(x => x.Mode)
            .IsInEnum().WithMessage("Mode (query mode) is invalid.");

        // 当 Mode = Range 时，TimeStart/TimeEnd 必须都提供，且TimeEnd > TimeStart
        When(x => x.Mode == QueryMode.Range, () =>
        {
            RuleFor(x => x.TimeStart)
                .NotNull().WithMessage("TimeStart (start time) is required when Mode is Range.");

            RuleFor(x => x.TimeEnd)
                .NotNull().WithMessage("TimeEnd (end time) is required when Mode is Range.");

            // The rule targets the whole object because it compares two properties. Its inner When
            // keeps it silent while either time is missing, so a missing time reports only the
            // NotNull message.
            RuleFor(x => x)
                .Must(x => x.TimeEnd > x.TimeStart)
                .When(x => x.TimeStart.HasValue && x.TimeEnd.HasValue)
                .WithMessage("TimeEnd must be greater than TimeStart when Mode is Range.");
        });

        // 当 Mode = Recent 时，Duration 必须>0
        When(x => x.Mode == QueryMode.Recent, () =>
        {
            RuleFor(x => x.Duration)
                .NotNull().WithMessage("Duration (recent period in seconds) is required when Mode is Recent.")
                .GreaterThan(0).WithMessage("Duration must be greater than 0 when Mode is Recent.");
        });
    }
}
