/*
 * Maps doubles to and from JSON so that non-finite values survive a format that has no NaN or
 * Infinity. Writing turns NaN and both infinities into null, and reading turns null back into NaN.
 * Reads also accept numbers, numeric strings and the strings NaN, Infinity and -Infinity in any
 * case. Any other string or token reads as 0.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Scada.Extension.Converters
{
    public class DoubleNaNNullConverter : JsonConverter<double>
    {
        public override double Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // 情况1：JSON 中是 null -> 对应 double.NaN
            if (reader.TokenType == JsonTokenType.Null)
            {
                return double.NaN;
            }

            // 情况2：JSON 中是数字
            if (reader.TokenType == JsonTokenType.Number)
            {
                return reader.GetDouble();
            }

            // 情况3：JSON 中是字符串
            //       需要区分是不是 "NaN" / "Infinity" / 普通数字字符串
            if (reader.TokenType == JsonTokenType.String)
            {
                var str = reader.GetString();

                // 比如 "NaN"
                if (string.Equals(str, "NaN", StringComparison.OrdinalIgnoreCase))
                {
                    return double.NaN;
                }

                // 比如 "Infinity"
                if (string.Equals(str, "Infinity", StringComparison.OrdinalIgnoreCase))
                {
                    return double.PositiveInfinity;
                }

                // 比如 "-Infinity"
                if (string.Equals(str, "-Infinity", StringComparison.OrdinalIgnoreCase))
                {
                    return double.NegativeInfinity;
                }

                // 尝试把字符串解析为数字
                if (double.TryParse(str, out double parsed))
                {
                    return parsed;
                }

                // 如果既不是特殊值，也不是可解析的数字字符串，就返回 0
                return 0;
            }

            // 若出现比如 true/false 这类也就兜底返回 0
            return 0;
        }

        public override void Write(
            Utf8JsonWriter writer,
            double value,
            JsonSerializerOptions options)
        {
            // 当值为 NaN 或 Infinity/-Infinity 时，输出 JSON null
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                // Infinity is also written as null, so it does not round-trip: PositiveInfinity is
                // written as null, and null reads back as NaN.
                writer.WriteNullValue();
            }
            else
            {
      
                writer.WriteNumberValue(value);
            }
        }
    }
}
