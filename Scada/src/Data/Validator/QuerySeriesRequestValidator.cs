/*
 * Validates a series query request with FluentValidation. The channel list must exist and be
 * non-empty, and Mode and Order must be defined enum values. Extra rules apply only in Range or
 * Recent mode, while the Limit check applies in every mode.
 */
using FluentValidation;
using Scada.Data.Dto.DataQuery;

namespace Scada.Data.Validator;

public class QuerySeriesRequestValidator : AbstractValidator<QuerySeriesRequest>
{
    public QuerySeriesRequestValidator()
    {
        RuleFor(x => x.Cnls)
                .NotNull().WithMessage("Cnls cannot be null.")
                .Must(x => x == null || x.Count > 0).WithMessage("Cnls must contain at least one channel.");

        RuleFor(x => x.Mode).IsInEnum().WithMessage("Mode is invalid.");
        RuleFor(x => x.Order).IsInEnum().WithMessage("Order is invalid.");

        // 条件验证：根据 Mode 的不同值应用不同的验证规则
        When(x => x.Mode == QueryMode.Range, () =>
        {
            // 如果 Mode 是 Range，则 TimeStart 和 TimeEnd 必须提供且 TimeEnd 必须晚于 TimeStart
            RuleFor(x => x.TimeStart).NotNull().WithMessage("TimeStart is required when Mode is Range.");
            RuleFor(x => x.TimeEnd).NotNull().WithMessage("TimeEnd is required when Mode is Range.");
            // The rule targets the whole request because it compares two properties. It runs only
            // when both times are present, so a missing time reports just its own NotNull error.
            RuleFor(x => x)
                .Must(x => x.TimeEnd > x.TimeStart)
                .When(x => x.TimeStart.HasValue && x.TimeEnd.HasValue)
                .WithMessage("TimeEnd must be later than TimeStart when Mode is Range.");
        });
        
        When(x => x.Mode == QueryMode.Recent, () =>
        {
            // 如果 Mode 是 Recent，则 Duration 必须提供且 Duration 必须大于零
            RuleFor(x => x.Duration)
                .NotNull().WithMessage("Duration is required when Mode is Recent.")
                .GreaterThan(0).WithMessage("Duration must be greater than 0 when Mode is Recent.");
        });

        // 验证当Limit存在时，必须是一个正数
        RuleFor(x => x.Limit)
            .Must(x => !x.HasValue || x > 0)
            .WithMessage("Limit must be a positive number.");
    }
}
