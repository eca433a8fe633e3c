/*
 * Tests the shared encoding helpers: DataCodec round trips and the payload type it picks,
 * TeleCommand encoding into a buffer, Payload dynamic access and equality, the CnlData readers and
 * printing, and the PayloadType flag helpers.
 */
using System.Text;
using System.Text.Json;
using Scada.Data.Models;
using Scada.Extension;
using Scada.Transport;

namespace Scada.Tests;

public class CommonCodecTests
{
    [Fact]
    public void DataCodec_EncodesValuesThatDecodeBack()
    {
        // Each Encode also reports a payload type. Signed integers stay signed, and a ushort boxed
        // as object is still reported as unsigned.
        Assert.Equal(-42L, DataCodec.DecodeAsInt64(DataCodec.Encode(-42, out PayloadType type)));
        Assert.Equal(PayloadType.SignedInteger, type);

        Assert.Equal(7UL, DataCodec.DecodeAsUInt64(DataCodec.Encode<object>((ushort)7, out type)));
        Assert.Equal(PayloadType.UnsignedInteger, type);

        // A float array becomes a floating-point array that reads back as doubles. 1.5 and -2.25
        // are exact in float, so the double comparison is exact.
        Assert.Equal([1.5, -2.25], DataCodec.DecodeAsDoubleArray(DataCodec.Encode(new[] { 1.5f, -2.25f }, out type)));
        Assert.Equal(PayloadType.FloatingPointArray, type);

        // The non-ASCII character checks that strings survive encoding and decoding intact.
        Assert.Equal("héllo", DataCodec.DecodeAsString(DataCodec.Encode("héllo", out type)));
        Assert.Equal(PayloadType.String, type);

        Assert.True(DataCodec.DecodeAsBool(DataCodec.Encode(true, out _)));
        // decimal has no payload type, so Encode throws NotSupportedException.
        Assert.Throws<NotSupportedException>(() => DataCodec.Encode(1.5m, out _));
    }

    [Fact]
    public void TeleCommand_CopyToBuffer_WritesEncodedCommandAndAdvancesIndex()
    {
        var command = new TeleCommand(101, null!, 1) { CmdVal = 5 };
        // Null data is accepted, and Encode must equal the UTF-8 bytes of the command's
        // System.Text.Json serialization.
        byte[] expected = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(command));
        Assert.Equal(expected, command.Encode());

        byte[] buffer = new byte[expected.Length + 5];
        int index = 3;
        // This follows the same contract as BinaryConverter.CopyByteArray: with the index at 3 in
        // a buffer five bytes longer than the encoding, the bytes fill positions 3 up to 3 plus
        // the length, and the index ends just past them.
        command.CopyToBuffer(buffer, ref index);

        Assert.Equal(3 + expected.Length, index);
        Assert.Equal(expected, buffer[3..index]);
    }

    [Fact]
    public void Payload_AsDynamicAndEquality_FollowItsType()
    {
        var wide = new Payload { Type = PayloadType.SignedInteger, Int32 = 1, Int64 = 2 };
        // With both Int32 and Int64 set, a signed-integer payload reads as its Int64 value, 2.
        Assert.Equal(2L, (long)wide.AsDynamic());
        // A FloatingPoint payload with nothing set gives null.
        Assert.Null(new Payload { Type = PayloadType.FloatingPoint }.AsDynamic());
        // A Struct payload comes back as a JsonElement parsed from its Json text.
        Assert.Equal("{\"a\":1}", ((JsonElement)new Payload { Type = PayloadType.Struct, Json = "{\"a\":1}" }.AsDynamic()).GetRawText());

        // Equality looks only at the field that belongs to the type, so a differing Int32 does not
        // matter for a String payload.
        Assert.True(new Payload { Type = PayloadType.String, String = "x", Int32 = 1 } ==
                    new Payload { Type = PayloadType.String, String = "x", Int32 = 2 });
        // Arrays compare by content, not by reference.
        Assert.True(new Payload { Type = PayloadType.SignedIntegerArray, Int32Array = [1, 2] }
            .Equals(new Payload { Type = PayloadType.SignedIntegerArray, Int32Array = [1, 2] }));
        Assert.NotEqual(new Payload { Type = PayloadType.String }, new Payload { Type = PayloadType.Boolean });
        // The == operator handles null on either side.
        Assert.False(wide == null);
        Assert.True((Payload)null! == null);
    }

    [Fact]
    public void CnlDataExtension_ReadsNumbersStringsAndPrints()
    {
        CnlData Data(Payload payload) => new() { PayloadType = payload.Type, Payload = payload };

        // TryGetNumber turns Boolean true into 1 and an unsigned integer into a double, and it
        // refuses strings.
        Assert.True(Data(new Payload { Type = PayloadType.Boolean, Boolean = true }).TryGetNumber(out double number));
        Assert.Equal(1, number);
        Assert.True(Data(new Payload { Type = PayloadType.UnsignedInteger, UInt64 = 9 }).TryGetNumber(out number));
        Assert.Equal(9, number);
        Assert.False(Data(new Payload { Type = PayloadType.String, String = "s" }).TryGetNumber(out _));

        Assert.True(Data(new Payload { Type = PayloadType.String, String = "s" }).TryGetString(out string str));
        Assert.Equal("s", str);
        Assert.False(Data(new Payload { Type = PayloadType.Boolean, Boolean = true }).TryGetString(out str));
        // A failed TryGetString still sets an empty string rather than null.
        Assert.Equal("", str);

        var data = Data(new Payload { Type = PayloadType.SignedIntegerArray, Int64Array = [1, 2] });
        // Get returns the value along with its type, and Print joins array items with ", ".
        Assert.Equal("1, 2", CnlDataExtension.Print(data.Get(out PayloadType type)));
        Assert.Equal(PayloadType.SignedIntegerArray, type);
        // Strings of up to 30 characters print whole; at 31 characters they are cut to 20 plus
        // "...".
        Assert.Equal(new string('a', 20) + "...", CnlDataExtension.Print(new string('a', 31)));
        Assert.Equal(new string('a', 30), CnlDataExtension.Print(new string('a', 30)));
        // A null value prints as an empty string.
        Assert.Equal("", CnlDataExtension.Print(null));
    }

    [Fact]
    public void PayloadTypeExtensions_TellValidArrayAndItemTypes()
    {
        // IsValid rejects the bare Array flag, Default, and a combination of two scalar types.
        Assert.True(PayloadType.SignedIntegerArray.IsValid());
        Assert.False(PayloadType.Array.IsValid());
        Assert.False(PayloadType.Default.IsValid());
        Assert.False((PayloadType.String | PayloadType.DateTime).IsValid());

        Assert.True(PayloadType.StringArray.IsArray());
        Assert.False(PayloadType.String.IsArray());
        // GetItemType drops the array part of the type.
        Assert.Equal(PayloadType.FloatingPoint, PayloadType.FloatingPointArray.GetItemType());
        Assert.True(PayloadType.Struct.IsStruct());

        // A byte array maps to an unsigned-integer array, while a CLR type with no payload type,
        // such as decimal, maps to Default.
        Assert.Equal(PayloadType.UnsignedIntegerArray, PayloadTypeExtensions.GetPayloadType<byte[]>());
        Assert.Equal(PayloadType.Default, PayloadTypeExtensions.GetPayloadType(typeof(decimal)));
        Assert.Equal(typeof(bool), PayloadTypeExtensions.GetTypeByPayloadType(PayloadType.Boolean));
        // Scalar payload types map to the widest matching CLR types: long, ulong and double.
        Assert.Equal([typeof(long), typeof(ulong), typeof(double)],
            new[] { PayloadType.SignedInteger, PayloadType.UnsignedInteger, PayloadType.FloatingPoint }
                .Select(PayloadTypeExtensions.GetTypeByPayloadType));
    }
}
