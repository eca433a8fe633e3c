/*
 * Reads booleans from JSON true/false, from null as false, from integers and from trimmed,
 * case-insensitive strings such as yes/no, 1/0 or 是/否; a blank string reads as false. Any other
 * string, number or token throws JsonException. Writing emits a plain JSON boolean.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Scada.Extension.Converters;

/// <summary>
///     支持更宽松格式的 bool JSON 转换器
/// </summary>
public class FlexibleBoolJsonConverter : JsonConverter<bool>
{
    public override bool Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                var str = reader.GetString()?.Trim().ToLowerInvariant();
                if (string.IsNullOrEmpty(str)) return false;

                return str switch
                {
                    "true" or "yes" or "1" or "是" => true,
                    "false" or "no" or "0" or "否" => false,
                    _ => throw new JsonException($"The value '{reader.GetString()}' cannot be converted to a boolean.")
                };

            case JsonTokenType.Number:
                // A value such as 2 counts as true, while 0 or -3 count as false. A fractional or
                // out-of-int-range number falls through to the throw below.
                if (reader.TryGetInt32(out var num)) return num >= 1;
                break;

            case JsonTokenType.True:
                return true;
            case JsonTokenType.False:
            case JsonTokenType.Null:
                return false;
        }

        throw new JsonException($"The value '{reader.GetString()}' cannot be converted to a boolean.");
    }

    public override void Write(Utf8JsonWriter writer, bool value, JsonSerializerOptions options)
    {
        writer.WriteBooleanValue(value);
    }
}
