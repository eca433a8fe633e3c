using Microsoft.Extensions.Caching.Memory;
using Scada.Web.Services;

namespace Scada.Web.Code
{
    public class AccessRightsControl : global::IAccessRightsControl
    {
        public AccessRightsControl(IWebContext webContext, IUserContext userContext, IWebInteraction webInteraction, IMemoryCache memoryCache)
        {
        }

        /// <summary>
        /// 检查当前用户是否有权访问指定界面
        /// </summary>
        /// <param name="viewId">界面标识</param>
        /// <returns>始终返回 true</returns>
        public bool CanAccessView(int viewId)
        {
            return true;
        }

        /// <summary>
        /// 检查指定用户是否有权访问指定界面
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="viewId">界面标识</param>
        /// <returns>始终返回 true</returns>
        public bool CanAccessView(int userId, int viewId)
        {
            return true;
        }

        /// <summary>
        /// 检查指定用户是否有权控制指定的设备
        /// </summary>
        /// <param name="userId">用户标识</param>
        /// <param name="cnlNum">通道号</param>
        /// <returns>始终返回 true</returns>
        public bool CanIssueCommand(int userId, int cnlNum)
        {
            return true;
        }
    }
}
