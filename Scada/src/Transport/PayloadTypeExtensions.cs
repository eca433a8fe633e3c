/*
 * Maps CLR types to payload types and back, and answers questions about a payload type's flags.
 * The forward lookups read a fixed table and return PayloadType.Default for any type it lacks;
 * DataCodec.Encode relies on this and on IsValid to refuse such types. Several types share one
 * payload type, so the reverse lookup returns the last matching entry in the dictionary's
 * enumeration, and null for a payload type that has no entry.
 */
using System.Text.Json;

namespace Scada.Transport;

/// <summary>
/// Payload类型扩展类
/// </summary>
public static class PayloadTypeExtensions
{
    /// <summary>
    /// Type与PayloadType的映射关系字典
    /// </summary>
    public static readonly IReadOnlyDictionary<Type, PayloadType> TypeToPayloadType =
    new Dictionary<Type, PayloadType>
    {
        { typeof(bool),   PayloadType.Boolean },
        { typeof(byte),   PayloadType.UnsignedInteger },
        { typeof(sbyte),  PayloadType.SignedInteger },
        { typeof(short),  PayloadType.SignedInteger },
        { typeof(ushort), PayloadType.UnsignedInteger },
        { typeof(int),    PayloadType.SignedInteger },
        { typeof(uint),   PayloadType.UnsignedInteger },
        { typeof(long),   PayloadType.SignedInteger },
        { typeof(ulong),  PayloadType.UnsignedInteger },
        { typeof(float),  PayloadType.FloatingPoint },
        { typeof(double), PayloadType.FloatingPoint },
        { typeof(DateTime), PayloadType.DateTime },
        { typeof(string), PayloadType.String },
        { typeof(bool[]), PayloadType.BooleanArray },
        { typeof(byte[]), PayloadType.UnsignedIntegerArray },
        { typeof(sbyte[]), PayloadType.SignedIntegerArray },
        { typeof(short[]), PayloadType.SignedIntegerArray },
        { typeof(ushort[]), PayloadType.UnsignedIntegerArray },
        { typeof(int[]), PayloadType.SignedIntegerArray },
        { typeof(uint[]), PayloadType.UnsignedIntegerArray },
        { typeof(long[]), PayloadType.SignedIntegerArray },
        { typeof(ulong[]), PayloadType.UnsignedIntegerArray },
        { typeof(float[]), PayloadType.FloatingPointArray },
        { typeof(double[]), PayloadType.FloatingPointArray },
        { typeof(DateTime[]), PayloadType.DateTimeArray },
        { typeof(string[]), PayloadType.StringArray },
        { typeof(JsonElement),  PayloadType.Struct }
    };

    /// <summary>
    /// 获取传入类型适用的<see cref="PayloadType"/>
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static PayloadType GetPayloadType<T>() =>
        TypeToPayloadType.TryGetValue(typeof(T), out var payloadType) ? payloadType : PayloadType.Default;

    /// <summary>
    /// 获取传入类型适用的<see cref="PayloadType"/>
    /// </summary>
    /// <param name="originType"></param>
    /// <returns></returns>
    public static PayloadType GetPayloadType(Type originType) =>
        TypeToPayloadType.TryGetValue(originType, out var payloadType) ? payloadType : PayloadType.Default;

    /// <summary>
    /// 根据PayloadType获取对应的原始类型
    /// </summary>
    /// <param name="payloadType"></param>
    /// <returns></returns>
    public static Type GetTypeByPayloadType(PayloadType payloadType) => TypeToPayloadType.LastOrDefault(s => s.Value == payloadType).Key;

    /// <summary>
    /// 获取所有定义的<see cref="PayloadType"/>
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<PayloadType> GetPayloadTypes()
    {
        // Array and Default are excluded, so the result is every named enum member except those
        // two.
        return Enum.GetValues<PayloadType>().Where(x => x != PayloadType.Array && x != PayloadType.Default);
    }

    /// <summary>
    /// 检查是否是定义好的类型
    /// </summary>
    /// <param name="payloadType"></param>
    /// <returns></returns>
    public static bool IsValid(this PayloadType payloadType)
    {
        // Only named members pass: Default, and any combination that is not itself a declared
        // member, return false. The enum values are rebuilt and scanned on each call.
        return GetPayloadTypes().Contains(payloadType);
    }
    /// <summary>
    /// Checks if payload type is array type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsArray(this PayloadType type)
    {
        // Any value with the Array bit set counts as an array, whatever its other bits.
        return (type & PayloadType.Array) != 0;
    }

    /// <summary>
    /// Puts the single item type of array type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static PayloadType GetItemType(this PayloadType type)
    {
        // Masking with int.MaxValue clears only the highest bit and keeps all others, so this
        // returns the item type only when the Array flag is that bit.
        return type & (PayloadType)int.MaxValue;
    }

    /// <summary>
    /// Checks if payload type is struct type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool IsStruct(this PayloadType type)
    {
        // Only the exact Struct value matches; a value that also carries the Array bit does not.
        return type == PayloadType.Struct;
    }
}
