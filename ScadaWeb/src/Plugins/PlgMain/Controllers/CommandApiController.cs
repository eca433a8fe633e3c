/*
 * Accepts authorized POST requests at Api/Command/SendCommand, hands the request and the current
 * user's ID to the injected command service, and returns its results together with the request's
 * ID inside a success result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Scada.Web.Dto.Command;
using Scada.Web.Models;
using Scada.Web.Plugins.PlgMain.Models;
using Scada.Web.Services;
using ScadaWeb.Abstractions.Main;

namespace Scada.Web.Plugins.PlgMain.Controllers;

[ApiController]
[Authorize]
[Route("Api/Command/[action]")]
public class CommandApiController
{
    private readonly ICommandService _commandService;
    private readonly IUserContext _userContext;

    public CommandApiController(ICommandService commandService, IUserContext userContext)
    {
        _commandService = commandService;
        _userContext = userContext;
    }

    [HttpPost]
    public async Task<ApiResult<CommandResponseDto>> SendCommand([FromBody] CommandRequestDto request)
    {
        // The user ID comes from the injected user context, not from the request body; if
        // processing throws, the exception propagates and no success result is built.
        var results = await _commandService.ProcessCommandAsync(_userContext.UserEntity.UserID, request);
        
        return ApiResult<CommandResponseDto>
            .Success(new CommandResponseDto(request.RequestId, results));
    }
}
