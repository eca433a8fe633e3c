/*
 * Empties a folder under the application base directory, or creates it when absent, and reports
 * success or the error message on the console instead of throwing.
 */
namespace Scada.Extension;

/// <summary>
/// 目录操作工具类
/// </summary>
public static class DirectoryHelper
{
    /// <summary>
    /// 创建或清空指定的目录
    /// </summary>
    /// <param name="relativeFolderPath">相对于当前工作目录的文件夹路径</param>
    public static void CreateOrClearTempFolder(string relativeFolderPath)
    {
        try
        {
            // 获取当前工作目录
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // The path is resolved against the application base directory, not the current working
            // directory; an absolute argument replaces the base entirely.
            string folderPath = Path.Combine(baseDirectory, relativeFolderPath);

            // 检查文件夹是否存在
            if (Directory.Exists(folderPath))
            {
                // 如果存在，则清空文件夹中的文件和子文件夹
                DirectoryInfo di = new DirectoryInfo(folderPath);

                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }

                foreach (DirectoryInfo subDir in di.GetDirectories())
                {
                    // Subfolders are deleted recursively, while the target folder itself is kept.
                    subDir.Delete(true);
                }
            }
            else
            {
                // 如果不存在，则创建文件夹
                Directory.CreateDirectory(folderPath);
            }

            Console.WriteLine($"'{relativeFolderPath}' 文件夹已创建或清空.");
        }
        catch (Exception ex)
        {
            // A failure such as a locked file stops the clean-up part way and is only printed;
            // callers get no signal.
            Console.WriteLine("发生错误: " + ex.Message);
        }
    }
}
