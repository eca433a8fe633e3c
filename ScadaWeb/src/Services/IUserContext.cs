using Scada.Data.Entities;

namespace Scada.Web.Services;

/// <summary>
/// 当前请求的用户上下文
/// </summary>
public interface IUserContext
{
    /// <summary>
    /// 已登录的用户
    /// </summary>
    User UserEntity { get; }
}
