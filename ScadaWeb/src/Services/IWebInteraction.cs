using Scada.Data.Entities;
using Scada.Data.Models;
using Scada.Protocol;

namespace Scada.Web.Services;

/// <summary>
/// 与SCADA服务器的交互
/// </summary>
public interface IWebInteraction
{
    /// <summary>
    /// 读取通道的当前数据，并返回服务器保存的通道列表ID
    /// </summary>
    CnlData[]? GetCurrentData(int[] cnlNums, bool useCache, out long cnlListID);

    /// <summary>
    /// 按通道列表ID读取当前数据
    /// </summary>
    CnlData[]? GetCurrentData(ref long cnlListID);

    /// <summary>
    /// 按ID获取用户，未知用户返回null
    /// </summary>
    User? GetUserByID(int userID);

    /// <summary>
    /// 发送遥控命令
    /// </summary>
    CommandResult? SendCommand(TeleCommand command, WriteCommandFlags flags);
}
