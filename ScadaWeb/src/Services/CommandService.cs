/*
 * Checks each requested command against the user's rights on its channel. Permitted commands are
 * sent through the web interaction as TeleCommands that carry the user, the channel number and the
 * value. The result list follows the request order, one entry per command, and holds a denial
 * message wherever rights are missing.
 */
using Scada.Data.Models;
using Scada.Protocol;
using Scada.Web.Dto.Command;
using ScadaWeb.Abstractions.Main;

namespace Scada.Web.Services;

/// <summary>
/// 命令服务：检查用户的权限，再通过SCADA服务器发送命令
/// </summary>
public class CommandService : ICommandService
{
    private readonly IAccessRightsControl _accessRightsControl;
    private readonly IWebInteraction _webInteraction;

    public CommandService(IAccessRightsControl accessRightsControl, IWebInteraction webInteraction)
    {
        _accessRightsControl = accessRightsControl;
        _webInteraction = webInteraction;
    }

    public Task<List<CommandResult>> ProcessCommandAsync(int userId, CommandRequestDto request)
    {
        List<CommandResult> results = [];

        foreach (CommandDto commandDto in request.Commands)
        {
            // A denied command does not stop the loop; later commands are still checked and sent.
            if (!_accessRightsControl.CanIssueCommand(userId, commandDto.CnlNum))
            {
                results.Add(new CommandResult { ErrorMessage = $"No rights to send a command to channel {commandDto.CnlNum}." });
                continue;
            }

            TeleCommand command = new() { UserID = userId, CnlNum = commandDto.CnlNum, CmdVal = commandDto.Value };
            results.Add(_webInteraction.SendCommand(command, WriteCommandFlags.None)!);
        }

        // All the work is synchronous, and the Task only wraps the finished list.
        return Task.FromResult(results);
    }
}
