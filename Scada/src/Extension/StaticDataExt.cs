/*
 * Loads a table from an embedded XML resource named after the table, reporting success as a
 * boolean.
 */
namespace Scada.Extension;

/// <summary>
/// 静态数据相关扩展方法
/// </summary>
public static class StaticDataExt
{
    /// <summary>
    /// StaticData
    /// </summary>
    private const string StaticDataResourceName = "Scada.StaticData.{0}.xml";

    /// <summary>
    /// 查找并加载指定表的静态数据数组集合到指定table。如果查找失败，就返回false。
    /// </summary>
    /// <param name="table">Scada数据包原始对象</param>
    /// <returns></returns>
    public static bool TryLoadTableWithStaticData(Scada.Data.Tables.IBaseTable table)
    {
        // A table named Units, for example, looks for the resource Scada.StaticData.Units.xml.
        var resourceName = string.Format(StaticDataResourceName, table.Name);
        try
        {
            // 读取 XML 文件
            var bytes = ResourceReader.ReadEmbeddedResourceAsByteArray(resourceName) ?? throw new FileNotFoundException();
            table.LoadFromBytes(bytes);
            return true;
        }
        catch (Exception)
        {
            // A missing resource and any error raised while loading both end up here as false.
            return false;
        }
    }
}
