/*
 * Reads arrays from JSON that arrive either as a real array or as a string. A string holding a
 * bracketed JSON array is parsed as one, and any other non-blank string is split on commas, with
 * each piece converted to T. A blank string gives an empty array. Any failure, including an
 * unsupported token, is rethrown as a JsonException that wraps the cause. Writing always emits a
 * plain JSON array.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Scada.Extension.Converters;

public class FlexibleArrayJsonConverter<T> : JsonConverter<T[]>
{
    public override T[]? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        try
        {
            // 处理正常数组格式：[1, 2, 3]
            if (reader.TokenType == JsonTokenType.StartArray)
            {
                var list = new List<T>();

                // Each Deserialize call consumes one whole element and leaves the reader on its
                // last token. The next Read therefore moves to the following element or to the
                // closing bracket.
                while (reader.Read())
                {
                    if (reader.TokenType == JsonTokenType.EndArray)
                    {
                        break;
                    }

                    // 递归反序列化数组元素
                    T? item = JsonSerializer.Deserialize<T>(ref reader, options);
                    list.Add(item);
                }

                return list.ToArray();
            }

            // 处理带引号的数组格式
            if (reader.TokenType == JsonTokenType.String)
            {
                string? rawString = reader.GetString()?.Trim();
                if (string.IsNullOrWhiteSpace(rawString))
                {
                    return Array.Empty<T>();
                }

                // 尝试直接解析为数组对象格式：[1, 2, 3]
                if (rawString.StartsWith("[") && rawString.EndsWith("]"))
                {
                    using JsonDocument doc = JsonDocument.Parse(rawString);
                    if (doc.RootElement.ValueKind == JsonValueKind.Array)
                    {
                        return JsonSerializer.Deserialize<T[]>(doc.RootElement.GetRawText(), options)
                               ?? Array.Empty<T>();
                    }
                }

                // 处理逗号分隔格式："1,2,3"
                return rawString.Split(',')
                    .Select(s => ConvertToTargetType(s.Trim()))
                    .ToArray();
            }

            // This is thrown inside the try, so the catch wraps it once more and adds the target
            // array type to the message.
            throw new JsonException($"The JSON token type '{reader.TokenType}' is not supported for array deserialization.");
        }
        catch (Exception ex)
        {
            throw new JsonException(
                $"An error occurred while deserializing to '{typeof(T[])}': {ex.Message}", ex);
        }
    }

    public override void Write(Utf8JsonWriter writer, T[] value, JsonSerializerOptions options)
    {
        // The elements are written one by one, as the array itself would come back to this converter.
        writer.WriteStartArray();
        foreach (T item in value)
        {
            JsonSerializer.Serialize(writer, item, options);
        }
        writer.WriteEndArray();
    }

    // 类型转换辅助方法
    private static T ConvertToTargetType(string s)
    {
        // 特殊类型处理（支持复杂类型扩展）
        if (typeof(T) == typeof(string))
        {
            return (T)(object)s;
        }
        if (typeof(T).IsEnum)
        {
            // Enum names match regardless of case, and a numeric piece such as "2" is also
            // accepted by Enum.Parse.
            return (T)Enum.Parse(typeof(T), s, ignoreCase: true);
        }
        if (typeof(T) == typeof(Guid))
        {
            return (T)(object)Guid.Parse(s);
        }
        if (typeof(T) == typeof(DateTime))
        {
            // DateTime.Parse without a provider follows the current culture's date format.
            return (T)(object)DateTime.Parse(s);
        }

        // 基础类型转换
        return (T)Convert.ChangeType(s, typeof(T));
    }
}
