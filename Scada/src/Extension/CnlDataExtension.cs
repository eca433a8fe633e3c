/*
 * Reads channel data payloads by their declared payload type: as a dynamic value, as a double for
 * numeric and boolean types, or as a string for text and struct types. It also turns any value or
 * collection into a short display string. The Try methods switch on PayloadType first, then cast
 * what Get returns.
 */
using Scada.Data.Models;
using Scada.Transport;

namespace Scada.Extension;

/// <summary>
/// 对<see cref="CnlData"/>的扩展方法
/// </summary>
public static class CnlDataExtension
{
    /// <summary>
    /// 按类型获取<see cref="CnlData"/>的数据
    /// </summary>
    /// <param name="cnlData"></param>
    /// <param name="payloadType"></param>
    /// <returns></returns>
    public static dynamic? Get(this CnlData cnlData, out PayloadType payloadType)
    {
        payloadType = cnlData.PayloadType;
        return cnlData.Payload.AsDynamic();
    }

    /// <summary>
    /// 尝试以<see cref="double"/>类型读取CnlData数值
    /// </summary>
    /// <param name="cnl"></param>
    /// <param name="number"></param>
    /// <returns></returns>
    public static bool TryGetNumber(this CnlData cnl, out double number)
    {
        switch (cnl.PayloadType)
        {
            // Signed values widen to double, so magnitudes above 2^53 lose precision:
            // 9007199254740993 comes out as 9007199254740992.
            case PayloadType.SignedInteger: number = (long)cnl.Get(out _); break;
            case PayloadType.UnsignedInteger: number = (ulong)cnl.Get(out _); break;
            case PayloadType.FloatingPoint: number = (double)cnl.Get(out _); break;
            // Booleans map to 1 for true and 0 for false.
            case PayloadType.Boolean: number = (bool)cnl.Get(out _) ? 1 : 0; break;
            // Every other payload type, such as DateTime, strings and arrays, yields false with
            // number set to 0.
            default:
                number = default;
                return false;
        }
        return true;

    }

    /// <summary>
    /// 尝试以<see cref="string"/>类型读取CnlData数值
    /// </summary>
    /// <param name="cnl"></param>
    /// <param name="str"></param>
    /// <returns></returns>
    public static bool TryGetString(this CnlData cnl, out string str)
    {
        switch (cnl.PayloadType)
        {
            case PayloadType.String: str = cnl.Get(out _).ToString(); break;
            case PayloadType.Struct: str = cnl.Get(out _).ToString(); break;
            default:
                str = string.Empty;
                return false;
        }
        return true;
    }

    /// <summary>
    /// 将任意对象转换为可读的字符串基本表示，如果是集合，将所有元素使用逗号分割。
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string Print(dynamic? value)
    {
        if (value is null) return string.Empty; // 空值处理
        // Strings are also enumerable, so they are excluded here to avoid joining them character
        // by character; null elements become empty entries.
        if (value is System.Collections.IEnumerable enumerable and not string)
        {
            return TruncateString(string.Join(", ", enumerable.Cast<object>().Select(v => v?.ToString())));
        }
        return TruncateString(value.ToString());
    }

    /// <summary>
    /// 超过30个字符时只取前20个字符，超出则省略
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private static string TruncateString(string str)
    {
        // A 31-character string comes back as its first 20 characters plus "...", 23 in all;
        // anything up to 30 characters is returned unchanged.
        if (str.Length > 30)
        {
            return str[..20] + "...";
        }
        return str;
    }
}
