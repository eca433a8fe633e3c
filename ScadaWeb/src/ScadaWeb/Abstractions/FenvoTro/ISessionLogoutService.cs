namespace ScadaWeb.Abstractions.FenvoTro
{
    /// <summary>
    /// 会话注销服务
    /// </summary>
    public interface ISessionLogoutService
    {
        /// <summary>
        /// 结束令牌所属的会话
        /// </summary>
        /// <param name="token">有效的AccessToken</param>
        Task LogoutAsync(string token);
    }
}
