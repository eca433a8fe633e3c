using Scada.Data.Models;
using Scada.Web.Dto.Command;

namespace ScadaWeb.Abstractions.Main
{
    /// <summary>
    /// 命令服务
    /// </summary>
    public interface ICommandService
    {
        /// <summary>
        /// 以指定用户的身份发送请求中的命令，每条命令返回一个结果
        /// </summary>
        Task<List<CommandResult>> ProcessCommandAsync(int userId, CommandRequestDto request);
    }
}
