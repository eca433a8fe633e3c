using Scada.Data.Models;

namespace Scada.Web.Dto.Command;

/// <summary>
/// Represents the response to a command request: its ID and one result per command.
/// </summary>
public record CommandResponseDto(string RequestId, List<CommandResult> Results);
