/*
 * Validates a statistics query request with the same mode-dependent time rules as the series
 * validator. Range mode needs both times with the end after the start, and Recent mode needs a
 * positive Duration. It also checks each Cnls entry, WindowSize, and the Order, Unit and
 * WindowUnit enums in every mode.
 */
using FluentValidation;
using Scada.Data.Dto.DataQuery;

namespace Scada.Data.Validator;

public class QueryStatisticsRequestValidator : AbstractValidator<QueryStatisticsRequest>
{
    public QueryStatisticsRequestValidator()
    {
        RuleFor(x => x.Cnls).NotEmpty().WithMessage("Cnls (channel and calculation item list) cannot be null or empty.");
        
        // Each entry must be non-empty and at least five characters long. For example, "A.MAX"
        // passes and "MAX" fails, but the suffix itself is never inspected.
        RuleForEach(x => x.Cnls)
            .NotEmpty().WithMessage("Channel code cannot be empty.")
            .MinimumLength(5).WithMessage("Channel code must end with Like '.MAX', '.MIN', etc.");
        
        RuleFor(x => x.Mode).IsInEnum().WithMessage("Mode is invalid.");
        
        // 条件验证：根据 Mode 的不同值应用不同的验证规则
        When(x => x.Mode == QueryMode.Range, () =>
        {
            // 如果 Mode 是 Range，则 TimeStart 和 TimeEnd 必须提供且 TimeEnd 必须晚于 TimeStart
            RuleFor(x => x.TimeStart).NotNull().WithMessage("TimeStart is required when Mode is Range.");
            RuleFor(x => x.TimeEnd).NotNull().WithMessage("TimeEnd is required when Mode is Range.");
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
        
        // 验证当Limit存在时，必须是一个非负数
        RuleFor(x => x.Limit)
            .Must(x => !x.HasValue || x >= 0)
            .WithMessage("Limit must be a positive number.");
        
        // WindowSize must be at least 1, so a value of 0 fails as well as negative values.
        RuleFor(x => x.WindowSize)
            .GreaterThanOrEqualTo(1)
            .WithMessage("WindowSize cannot be negative.");

        RuleFor(x => x.Order).IsInEnum().WithMessage("Order is invalid.");
        RuleFor(x => x.Unit).IsInEnum().WithMessage("Unit is invalid.");
        RuleFor(x => x.WindowUnit).IsInEnum().WithMessage("WindowUnit is invalid.");
    }
}
