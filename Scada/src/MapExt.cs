/// <summary>
/// Map 扩展方法类
/// </summary>
public static class MapExt
{
    /// <summary>
    /// 获取 Map 中指定键对应的值，如果不存在则返回默认值。
    /// </summary>
    /// <typeparam name="T">值类型。</typeparam>
    /// <param name="map">Map 集合。</param>
    /// <param name="key">键（可为空）。</param>
    /// <returns>对应的值或默认值。</returns>
    public static T? Get<T>(this ILookup<int, T> map, int? key)
    {
        // A null map or a null key gives default; a key that is not present gives default through
        // the empty lookup group.
        return map != null && key.HasValue ? map[key.Value].FirstOrDefault() : default;
    }

    /// <summary>
    /// 将 BaseTable 转换为 Map。
    /// </summary>
    /// <typeparam name="T">表的记录类型。</typeparam>
    /// <param name="table">基表数据。</param>
    /// <param name="idSelector">用于选取键的表达式。</param>
    /// <param name="nameSelector">用于选取值的表达式。</param>
    /// <param name="addDefault">表示是否加入空项。</param>
    /// <returns>Map 集合。</returns>
    public static Dictionary<int, string> ToMapping<T>(
        this Scada.Data.Tables.BaseTable<T> table,
        Func<T, int> idSelector,
        Func<T, string> nameSelector,
        bool addDefault = false)
    {
        // When ids repeat, the first name for each id is kept instead of throwing, as a plain
        // ToDictionary would.
        var map = table.ToLookup(idSelector, nameSelector).ToDictionary(x => x.Key, x => x.First());
        if (addDefault)
        {
            // -1 is the key for the empty entry and overwrites any record whose id is -1.
            map[-1] = string.Empty;
        }
        return map;
    }

    /// <summary>
    /// 转换为空字符串
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string EmptyIfNull(this string value)
    {
        return value ?? string.Empty;
    }
}
