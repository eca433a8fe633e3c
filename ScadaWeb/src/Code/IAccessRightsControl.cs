/// <summary>
/// 访问权限控制
/// </summary>
public interface IAccessRightsControl
{
    /// <summary>
    /// 检查当前用户是否有权访问指定界面
    /// </summary>
    bool CanAccessView(int viewId);

    /// <summary>
    /// 检查指定用户是否有权访问指定界面
    /// </summary>
    bool CanAccessView(int userId, int viewId);

    /// <summary>
    /// 检查指定用户是否有权控制指定的设备
    /// </summary>
    bool CanIssueCommand(int userId, int cnlNum);
}
