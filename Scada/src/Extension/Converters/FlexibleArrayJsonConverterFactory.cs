/*
 * Lets the serializer use FlexibleArrayJsonConverter for any array type. CanConvert accepts array
 * types, and CreateConverter closes the generic converter over the element type, so int[] gets
 * FlexibleArrayJsonConverter<int>.
 */
using System.Text.Json.Serialization;
using System.Text.Json;

namespace Scada.Extension.Converters;

/// <summary>
/// 用于解析多种格式的数组字符串
/// </summary>
public class FlexibleArrayJsonConverterFactory : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert)
    {
        return typeToConvert.IsArray && typeToConvert.GetElementType() != null;
    }

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
    {
        var elementType = typeToConvert.GetElementType();
        return (JsonConverter)Activator.CreateInstance(
            typeof(FlexibleArrayJsonConverter<>).MakeGenericType(elementType));
    }
}
