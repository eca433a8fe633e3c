/*
 * Carries one typed value as a data contract: Type names the kind of value, and one or more
 * nullable scalar, array or Json members hold the data. AsDynamic reads the value back by picking
 * a member according to Type. Equals compares only the members that Type selects. The == and !=
 * operators go through Equals, so they compare content rather than references.
 */
using ProtoBuf;
using Scada.Transport;
using System.Text.Json;
using System.Runtime.Serialization;

namespace Scada.Data.Models;

[DataContract]
public class Payload
{
    /// <summary>
    /// Selects which other members AsDynamic and Equals read; both ignore the rest.
    /// </summary>
    [DataMember(Order = 1)]
    public PayloadType Type { get; set; }
    [DataMember(Order = 2)]
    public string String { get; set; }
    [DataMember(Order = 3)]
    public bool?   Boolean   { get; set; }
    [DataMember(Order = 4)]
    public sbyte?  Int8      { get; set; }
    [DataMember(Order = 5)]
    public short?  Int16     { get; set; }
    [DataMember(Order = 6)]
    public int?    Int32     { get; set; }
    [DataMember(Order = 7)]
    public long?   Int64     { get; set; }
    [DataMember(Order = 8)]
    public byte?   Uint8     { get; set; }
    [DataMember(Order = 9)]
    public ushort? UInt16    { get; set; }
    [DataMember(Order = 10)]
    public uint?   UInt32    { get; set; }
    [DataMember(Order = 11)]
    public ulong?  UInt64    { get; set; }
    [DataMember(Order = 12)]
    public float?  Float     { get; set; }
    [DataMember(Order = 13)]
    public double? Double    { get; set; }
    [DataMember(Order = 14)]
    public DateTime? DateTime { get; set; }

    [DataMember(Order = 15)]
    public string[] StringArray { get; set; }
    [DataMember(Order = 16)]
    public bool[] BooleanArray { get; set; }
    [DataMember(Order = 17)]
    public sbyte[] Int8Array { get; set; }
    [DataMember(Order = 18)]
    public short[] Int16Array { get; set; }
    [DataMember(Order = 19)]
    public int[] Int32Array { get; set; }
    [DataMember(Order = 20)]
    public long[] Int64Array { get; set; }
    [DataMember(Order = 21)]
    public byte[] Uint8Array { get; set; }
    [DataMember(Order = 22)]
    public ushort[] UInt16Array { get; set; }
    [DataMember(Order = 23)]
    public uint[] UInt32Array { get; set; }
    [DataMember(Order = 24)]
    public ulong[] UInt64Array { get; set; }
    [DataMember(Order = 25)]
    public float[] FloatArray { get; set; }
    [DataMember(Order = 26)]
    public double[] DoubleArray { get; set; }
    [DataMember(Order = 27)]
    public DateTime[] DateTimeArray { get; set; }

    /// <summary>
    /// JSON text, read only when Type is Struct.
    /// </summary>
    [DataMember(Order = 28)]
    public string Json { get; set; }

    /// <summary>
    /// Within each numeric kind the wider width is tried first, so a SignedInteger payload with
    /// Int32 = 5 and Int64 null skips the Int64 arm and returns the int 5. If no arm matches,
    /// including a numeric kind whose listed widths are all null, the result is null.
    /// </summary>
    public dynamic AsDynamic()
    {
        // Struct parses Json again on every call, and a null or malformed Json makes
        // JsonDocument.Parse throw. Clone detaches the root element from the parsed document, so
        // the returned element stays usable on its own.
        return Type switch
        {
            PayloadType.Boolean => Boolean,
            PayloadType.SignedInteger when Int64.HasValue => Int64.Value,
            PayloadType.SignedInteger when Int32.HasValue => Int32.Value,
            PayloadType.SignedInteger when Int16.HasValue => Int16.Value,
            PayloadType.UnsignedInteger when UInt64.HasValue => UInt64.Value,
            PayloadType.UnsignedInteger when UInt32.HasValue => UInt32.Value,
            PayloadType.UnsignedInteger when UInt16.HasValue => UInt16.Value,
            PayloadType.FloatingPoint when Double.HasValue => Double.Value,
            PayloadType.FloatingPoint when Float.HasValue => Float.Value,
            PayloadType.DateTime => DateTime,
            PayloadType.String => String,
            PayloadType.Struct => JsonDocument.Parse(Json).RootElement.Clone(),
            PayloadType.BooleanArray => BooleanArray,
            PayloadType.SignedIntegerArray when Int64Array != null => Int64Array,
            PayloadType.SignedIntegerArray when Int32Array != null => Int32Array,
            PayloadType.SignedIntegerArray when Int16Array != null => Int16Array,
            PayloadType.UnsignedIntegerArray when UInt64Array != null => UInt64Array,
            PayloadType.UnsignedIntegerArray when UInt32Array != null => UInt32Array,
            PayloadType.UnsignedIntegerArray when UInt16Array != null => UInt16Array,
            PayloadType.FloatingPointArray when DoubleArray != null => DoubleArray,
            PayloadType.FloatingPointArray when FloatArray != null => FloatArray,
            PayloadType.DateTimeArray => DateTimeArray,
            PayloadType.StringArray => StringArray,
            _ => null
        };
    }

    /// <summary>
    /// Any object that is not a Payload, including null, is unequal.
    /// </summary>
    public override bool Equals(object obj) =>
        obj is Payload payload && Equals(payload);

    /// <summary>
    /// Payloads of different Types are never equal. For BooleanArray, DateTimeArray and
    /// StringArray, two nulls match, but a null on this side alone gives false. For the integer and
    /// floating-point arrays, the payloads match when any one width's array equals the other
    /// side's. For example, both carrying Int32Array [1, 2] with all other widths null gives true,
    /// while all widths null on both sides gives false. Any kind outside the switch is equal on
    /// Type alone.
    /// </summary>
    public bool Equals(Payload other)
    {
        if (other is null || Type != other.Type)
            return false;

        // A null array on the other side is replaced with an empty one, so an empty array here
        // matches a null array there.
        return Type switch
        {
            PayloadType.Boolean => Boolean == other.Boolean,
            PayloadType.SignedInteger => Int8 == other.Int8 && Int16 == other.Int16 &&
                                         Int32 == other.Int32 && Int64 == other.Int64,
            PayloadType.UnsignedInteger => Uint8 == other.Uint8 && UInt16 == other.UInt16 &&
                                           UInt32 == other.UInt32 && UInt64 == other.UInt64,
            PayloadType.FloatingPoint => Float == other.Float && Double == other.Double,
            PayloadType.DateTime => DateTime == other.DateTime,
            PayloadType.String => String == other.String,
            PayloadType.Struct => Json == other.Json,
            PayloadType.BooleanArray => (BooleanArray is null && other.BooleanArray is null) ||
                                        (BooleanArray?.SequenceEqual(other.BooleanArray ?? []) ?? false),
            PayloadType.SignedIntegerArray => (Int8Array?.SequenceEqual(other.Int8Array ?? []) ?? false) ||
                                              (Int16Array?.SequenceEqual(other.Int16Array ?? []) ?? false) ||
                                              (Int32Array?.SequenceEqual(other.Int32Array ?? []) ?? false) ||
                                              (Int64Array?.SequenceEqual(other.Int64Array ?? []) ?? false),
            PayloadType.UnsignedIntegerArray => (Uint8Array?.SequenceEqual(other.Uint8Array ?? []) ?? false) ||
                                                (UInt16Array?.SequenceEqual(other.UInt16Array ?? []) ?? false) ||
                                                (UInt32Array?.SequenceEqual(other.UInt32Array ?? []) ?? false) ||
                                                (UInt64Array?.SequenceEqual(other.UInt64Array ?? []) ?? false),
            PayloadType.FloatingPointArray => (FloatArray?.SequenceEqual(other.FloatArray ?? []) ?? false) ||
                                              (DoubleArray?.SequenceEqual(other.DoubleArray ?? []) ?? false),
            PayloadType.DateTimeArray => (DateTimeArray is null && other.DateTimeArray is null) ||
                                         (DateTimeArray?.SequenceEqual(other.DateTimeArray ?? []) ?? false),
            PayloadType.StringArray => (StringArray is null && other.StringArray is null) ||
                                       (StringArray?.SequenceEqual(other.StringArray ?? []) ?? false),
            _ => true,
        };
    }

    /// <summary>
    /// Hashes Type only, so equal payloads still hash equal, but all payloads of one kind collide
    /// and hash-based collections must fall back on Equals to tell them apart.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Type);
    }

    /// <summary>
    /// A null left operand equals only a null right operand. Otherwise the typed Equals decides,
    /// and it returns false when right is null.
    /// </summary>
    public static bool operator ==(Payload left, Payload right)
    {
        return left?.Equals(right) ?? right is null;
    }

    /// <summary>
    /// Exact negation of ==, so the two operators never disagree.
    /// </summary>
    public static bool operator !=(Payload left, Payload right)
    {
        return !(left == right);
    }
}
