using System.Text;
using System.Text.Json;

namespace Scada.Transport;

/// <summary>
/// 数据转换器
/// </summary>
public class DataCodec
{
    /// <summary>
    /// 编码数据，并输出类型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="val"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static byte[] Encode<T>(T val, out PayloadType type)
    {
        // When T is object the runtime type of val picks the payload type, so a null val throws
        // here; types missing from the map fall back to PayloadType.Default and are refused.
        type = typeof(T) == typeof(object) ?
            PayloadTypeExtensions.GetPayloadType(val.GetType()) : PayloadTypeExtensions.GetPayloadType<T>();
        if (!type.IsValid())
            throw new NotSupportedException($"Type {typeof(T).Name} has no payload type to encode.");

        // Each value is written in the width the matching DecodeAs... method reads back.
        object value = val!;
        return type switch
        {
            PayloadType.Boolean => ToByteArray([(bool)value]),
            PayloadType.SignedInteger => ToByteArray(Convert.ToInt64(value)),
            PayloadType.UnsignedInteger => ToByteArray(Convert.ToUInt64(value)),
            PayloadType.FloatingPoint => ToByteArray(Convert.ToDouble(value)),
            PayloadType.DateTime => ToByteArray((DateTime)value),
            PayloadType.String => ToByteArray((string)value),
            PayloadType.Struct => ToByteArray((JsonElement)value),
            PayloadType.BooleanArray => ToByteArray((bool[])value),
            PayloadType.SignedIntegerArray => ToByteArray(ConvertItems(value, Convert.ToInt64)),
            PayloadType.UnsignedIntegerArray => ToByteArray(ConvertItems(value, Convert.ToUInt64)),
            PayloadType.FloatingPointArray => ToByteArray(ConvertItems(value, Convert.ToDouble)),
            PayloadType.DateTimeArray => ToByteArray((DateTime[])value),
            _ => ToByteArray((string[])value)
        };
    }

    /// <summary>
    /// 将数组的每个元素转换为指定类型
    /// </summary>
    private static TItem[] ConvertItems<TItem>(object array, Func<object, TItem> convert) =>
        ((Array)array).Cast<object>().Select(convert).ToArray();

    /// <summary>
    /// 转换DateTime到字节数组
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(DateTime val) => BitConverter.GetBytes(val.ToBinary());

    /// <summary>
    /// 转换DateTime[]到字节数组
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(DateTime[] val) => ConvertArrayToByteArray(val, (v) => BitConverter.GetBytes(v.ToBinary()));

    /// <summary>
    /// 将字节数组解码为DateTime类型
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static DateTime DecodeAsDateTime(byte[] bytes) => DateTime.FromBinary(BitConverter.ToInt64(bytes, 0));

    /// <summary>
    /// 解码为DateOnly
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static DateOnly DecodeAsDateOnly(byte[] bytes) => DateOnly.FromDateTime(DecodeAsDateTime(bytes));

    /// <summary>
    /// 解码为TimeOnly
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static TimeOnly DecodeAsTimeOnly(byte[] bytes) => TimeOnly.FromTimeSpan(TimeSpan.FromTicks(BitConverter.ToInt64(bytes, 0)));

    /// <summary>
    /// 解码为DateTime[]类型
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static DateTime[] DecodeAsDateTimeArray(byte[] bytes)
    {
        // Each element is one 8-byte Int64 from DateTime.ToBinary, which also keeps the
        // DateTimeKind.
        var elementSize = sizeof(long); // DateTime 当前占用 8 字节（以 ticks 为基础）

        // A partial trailing element is rejected rather than dropped; an empty array passes and
        // yields an empty result.
        if (bytes.Length % elementSize != 0)
            throw new ArgumentException($"The byte array length {bytes.Length} is not a multiple of {elementSize}.");

        // For example, 24 bytes give 3 DateTime values.
        var count = bytes.Length / elementSize;
        var result = new DateTime[count];

        for (int i = 0; i < count; i++)
        {
            // The slice runs from the element's offset to the end, and DecodeAsDateTime reads only
            // its first 8 bytes.
            var slice = bytes[(i * elementSize)..];
            result[i] = DecodeAsDateTime(slice);
        }

        return result;
    }

    /// <summary>
    /// 编码BoolArray为字节数组
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(bool[] val) => Array.ConvertAll(val, v => (byte)(v ? 1 : 0));

    /// <summary>
    /// 转换为一维bool数组
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static bool[] DecodeAsBoolArray(byte[] bytes) => Array.ConvertAll(bytes, b => b != 0);

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(int[] val) => ConvertArrayToByteArray(val, BitConverter.GetBytes);

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(uint[] val) => ConvertArrayToByteArray(val, BitConverter.GetBytes);

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(long[] val) => ConvertArrayToByteArray(val, BitConverter.GetBytes);

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(ulong[] val) => ConvertArrayToByteArray(val, BitConverter.GetBytes);

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(float[] val) => ConvertArrayToByteArray(val, BitConverter.GetBytes);

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(double[] val) => ConvertArrayToByteArray(val, BitConverter.GetBytes);

    /// <summary>
    /// 解码为long[]
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static long[] DecodeAsInt64Array(byte[] bytes) => ConvertArray(bytes, BitConverter.ToInt64);

    /// <summary>
    /// 解码为ulong[]
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static ulong[] DecodeAsUInt64Array(byte[] bytes) => ConvertArray(bytes, BitConverter.ToUInt64);

    /// <summary>
    /// 解码为double[]
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static double[] DecodeAsDoubleArray(byte[] bytes) => ConvertArray(bytes, BitConverter.ToDouble);

    #region 工具方法
    private static byte[] ConvertArrayToByteArray<T>(T[] values, Func<T, byte[]> encoder)
    {
        // A null or empty input gives an empty array, so the first element can be probed below.
        if (values == null || values.Length == 0) return [];

        // The first encoded element fixes the size of every element, so the output can be
        // allocated once.
        var elementSize = encoder(values[0]).Length;
        var result = new byte[elementSize * values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            var bytes = encoder(values[i]);
            // Every element must encode to the same size, or the offsets below would not line up.
            if (bytes.Length != elementSize)
                throw new InvalidOperationException($"Inconsistent encoded size for element {i}.");

            // Element i goes at offset i * elementSize; for example, the third double starts at
            // byte 16.
            Buffer.BlockCopy(bytes, 0, result, i * elementSize, elementSize);
        }

        return result;
    }

    private static T[] ConvertArray<T>(byte[] bytes, Func<byte[], int, T> decoder)
    {
        // A null or empty input gives an empty array instead of an error.
        if (bytes == null || bytes.Length == 0) return [];

        // The size comes from T rather than from the decoder, so T and the decoder must describe
        // the same width.
        var elementSize = GetElementSize<T>();
        // A length that is not a whole number of elements throws, so no partial element is read
        // silently.
        if (bytes.Length % elementSize != 0)
            throw new ArgumentException($"Byte array length {bytes.Length} is not divisible by element size {elementSize}.");

        var count = bytes.Length / elementSize;
        var result = new T[count];

        for (int i = 0; i < count; i++)
        {
            // The decoder reads from the shared buffer at each element's offset, so nothing is
            // copied per element.
            result[i] = decoder(bytes, i * elementSize);
        }

        return result;
    }

    /// <summary>
    /// DateOnly and TimeOnly count as 8 bytes, matching the Int64 ticks form used by the decoders
    /// above; any other type throws NotSupportedException.
    /// </summary>
    private static int GetElementSize<T>() => typeof(T) switch
    {
        var t when t == typeof(bool) => sizeof(bool),
        var t when t == typeof(byte) || t == typeof(sbyte) => 1,
        var t when t == typeof(short) || t == typeof(ushort) => sizeof(short),
        var t when t == typeof(int) || t == typeof(uint) || t == typeof(float) => sizeof(int),
        var t when t == typeof(long) || t == typeof(ulong) || t == typeof(double) || t == typeof(DateTime)
                    || t == typeof(DateOnly) || t == typeof(TimeOnly) => sizeof(long),
        _ => throw new NotSupportedException("Unsupported type: " + typeof(T).Name)
    };
    #endregion

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(long val) => BitConverter.GetBytes(val);

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(ulong val) => BitConverter.GetBytes(val);

    /// <summary>
    /// 转换为字节数组（逐元素写入，不依赖连续内存）
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(double val) => BitConverter.GetBytes(val);


    /// <summary>
    /// 解码为布尔变量
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static bool DecodeAsBool(byte[] bytes) => BitConverter.ToBoolean(bytes, 0);

    /// <summary>
    /// 解码为long类型
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static long DecodeAsInt64(byte[] bytes) => BitConverter.ToInt64(bytes, 0);

    /// <summary>
    /// 解码为ulong类型
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static ulong DecodeAsUInt64(byte[] bytes) => BitConverter.ToUInt64(bytes, 0);

    /// <summary>
    /// 解码为double类型
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static double DecodeAsDouble(byte[] bytes) => BitConverter.ToDouble(bytes, 0);

    /// <summary>
    /// 转换JsonElement到字节数组
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(JsonElement val) => JsonSerializer.SerializeToUtf8Bytes(val);

    /// <summary>
    /// 将字节数组解码为JsonElement类型
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static JsonElement DecodeAsJsonElement(byte[] bytes)
    {
        using JsonDocument document = JsonDocument.Parse(bytes);
        return document.RootElement.Clone();
    }

    /// <summary>
    /// 转换字符串到字节数组
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(string val) => Encoding.UTF8.GetBytes(val);

    /// <summary>
    /// 转换字符串到字节数组
    /// </summary>
    /// <param name="val"></param>
    /// <returns></returns>
    public static byte[] ToByteArray(string[] val) => JsonSerializer.SerializeToUtf8Bytes(val);

    /// <summary>
    /// 将字节数组解码为字符串变量
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static string DecodeAsString(byte[] bytes) => Encoding.UTF8.GetString(bytes);

    /// <summary>
    /// 将字节数组解码为字符串数组
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public static string[]? DecodeAsStringArray(byte[] bytes) => JsonSerializer.Deserialize<string[]>(bytes);
}
