/*
 * Provides the JSON authentication endpoints under Api/Auth. Login and token refresh are open to
 * anonymous callers, while logout requires an authenticated user. Each action delegates to
 * ILoginService and wraps the result in ApiResult. Unexpected exceptions become a logged error
 * plus a failed ApiResult. An UnauthorizedAccessException from refresh or logout is rethrown, so
 * it reaches the framework instead of being reported as an ordinary failure.
 */
namespace Scada.Web.Plugins.PlgMain.Controllers
{
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Scada.Web.Lang;
    using Scada.Web.Models;
    using Scada.Web.Models.Login;
    using Scada.Web.Services;
    using ScadaWeb.Abstractions.FenvoTro;


    [ApiController]
    [Authorize]
    [Route("Api/Auth/[action]")]
    public class AuthApiController : ControllerBase
    {
        private readonly IWebContext webContext;
        private readonly ILoginService loginService;
        private ISessionLogoutService _sessionLogoutService;
        public AuthApiController(IWebContext webContext, ILoginService loginService, ISessionLogoutService sessionLogoutService)
        {
            this.webContext = webContext;
            this.loginService = loginService;
            _sessionLogoutService = sessionLogoutService;
        }


        [HttpPost]
        [AllowAnonymous]
        public async Task<ApiResult<string>> Login([FromBody] CredentialsDTO credentialsDTO)
        {
            try
            {
                // Every exception from the login service is logged, and its message is returned in
                // a failed ApiResult. Unlike Refresh and Logout, nothing is rethrown here.
                string token = await loginService.LoginAsync(credentialsDTO.Username, credentialsDTO.Password);
                return ApiResult<string>.Success(token);
            }
            catch (Exception ex)
            {
                webContext.Log.WriteError(ScadaUtils.BuildErrorMessage(ex, WebPhrases.ErrorInWebApi, nameof(Login)));
                return ApiResult<string>.Fail(ex.Message);
            }
        }

        [HttpPost]
        [AllowAnonymous]
        public async Task<ApiResult<string>> Refresh()
        {
            try
            {
                string token = await loginService.RefreshAsync();
                return ApiResult<string>.Success(token);
            }
            catch (UnauthorizedAccessException)
            {
                // Rethrown so the caller gets an authorization failure from the pipeline rather
                // than HTTP 200 with a failed ApiResult.
                throw;
            }
            catch (Exception ex)
            {
                webContext.Log.WriteError(ScadaUtils.BuildErrorMessage(ex, WebPhrases.ErrorInWebApi, nameof(Refresh)));
                return ApiResult<string>.Fail(ex.Message);
            }
        }

        [HttpPost]
        public async Task<ApiResult> Logout()
        {
            try
            {
                // The token produced by the login service is what the session logout service
                // receives, so these two calls must keep this order.
                string token = await loginService.LogoutAsync();
                await _sessionLogoutService.LogoutAsync(token);
                return ApiResult.Success();
            }
            catch (UnauthorizedAccessException)
            {
                // As in Refresh, authorization failures bypass the generic handler and are not
                // logged here.
                throw;
            }
            catch (Exception ex)
            {
                webContext.Log.WriteError(ScadaUtils.BuildErrorMessage(ex, WebPhrases.ErrorInWebApi, nameof(Logout)));
                return ApiResult.Fail(ex.Message);
            }
        }
    }
}
