/*
 * Encodes a TeleCommand by serializing it to JSON text and passing that text through
 * DataCodec.Encode. CopyToBuffer writes those bytes into a buffer at the given index through
 * BinaryConverter.CopyByteArray.
 */
using Scada.Transport;

namespace Scada.Extension;

using Scada.Data.Models;
using System.Text.Json;

public static class TeleCommandExtension
{
    public static byte[] Encode(this TeleCommand command)
    {


        return DataCodec.Encode(JsonSerializer.Serialize(command),out _);
    }

    public static void CopyToBuffer(this TeleCommand command, byte[] buffer, ref int index)
    {
        BinaryConverter.CopyByteArray(command.Encode(), buffer, ref index);
    }
}
