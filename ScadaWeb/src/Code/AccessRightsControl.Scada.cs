/*
 * Decides view and command permissions from the user and role lists held in StaticDataContext. A
 * user ID counts only when the user and that user's role are both enabled. Viewing needs only a
 * positive role ID, and issuing commands also rejects the guest role.
 */
using DataBaseStorage;
using Microsoft.Extensions.Caching.Memory;
using Scada.Web.Services;

namespace Scada.Web.Code
{
    public class AccessRightsControl : IAccessRightsControl
    {
        /// <summary>
        /// 访客角色ID：只能访问界面，不能发送命令
        /// </summary>
        private const int GuestRoleID = 3;

        private readonly IUserContext _userContext;
        private readonly StaticDataContext _staticData;

        public AccessRightsControl(IWebContext webContext, IUserContext userContext, IWebInteraction webInteraction, IMemoryCache memoryCache, StaticDataContext staticData)
        {
            _userContext = userContext;
            _staticData = staticData;
        }

        /// <summary>
        /// 检查当前用户是否有权访问指定界面
        /// </summary>
        /// <param name="viewId">界面标识</param>
        /// <returns>用户及其角色已启用时返回 true</returns>
        public bool CanAccessView(int viewId)
        {
            // Takes the ID of the user in the current request context and hands it to the overload
            // below, which does the actual check.
            return CanAccessView(_userContext.UserEntity.UserID, viewId);
        }

        /// <summary>
        /// 检查指定用户是否有权访问指定界面
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="viewId">界面标识</param>
        /// <returns>用户及其角色已启用时返回 true</returns>
        public bool CanAccessView(int userId, int viewId)
        {
            return GetEnabledRoleID(userId) > 0;
        }

        /// <summary>
        /// 检查指定用户是否有权控制指定的设备
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="cnlNum">通道号</param>
        /// <returns>用户及其角色已启用且不是访客时返回 true</returns>
        public bool CanIssueCommand(int userId, int cnlNum)
        {
            // Example: enabled role 2 gives true, the guest role 3 gives false, and 0 (unknown or
            // disabled user or role) gives false.
            return GetEnabledRoleID(userId) is > 0 and not GuestRoleID;
        }

        /// <summary>
        /// 获取已启用用户的角色ID；用户未知、用户或其角色未启用时返回 0
        /// </summary>
        private int GetEnabledRoleID(int userId)
        {
            // Takes the first user with a matching ID, so later duplicates are ignored, and a
            // missing user yields null and fails the pattern. The user's role must exist under the
            // same ID and be enabled; otherwise 0 is returned.
            return _staticData.User.FirstOrDefault(user => user.UserID == userId) is { Enabled: true } user &&
                _staticData.Role.Any(role => role.ID == user.RoleID && role.Enabled) ? user.RoleID : 0;
        }
    }
}
