/*
 * Supplies a per-enum converter that reads enums from JSON numbers or strings and writes them by
 * name. Each closed inner converter builds three lookup tables once, in its static constructor:
 * member names and [EnumMember] values, both matched without case, and underlying values held as
 * long. A string is tried against EnumMember values, then names, then as integer text. A number is
 * looked up by value. Anything unmatched, or any other token type, throws JsonException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Scada.Extension.Converters;

/// <summary>
///     This class is a tool to provide support for JsonSerializerOptions.PropertyNameCaseInsensitive = true;
///     To be used when json string/number can be serialized to dot net enum.
///     It will support for both name and numeric while deserializing.
/// </summary>
public class FlexibleEnumJsonConverterFactory : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert)
    {
        return typeToConvert.IsEnum;
    }

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options)
    {
        // The inner converter is generic, so each enum type gets its own static tables, built once
        // per type.
        return (JsonConverter)Activator.CreateInstance(
            typeof(FlexibleEnumJsonConverterInner<>).MakeGenericType(typeToConvert))!;
    }

    private class FlexibleEnumJsonConverterInner<T> : JsonConverter<T> where T : struct, Enum
    {
        private static readonly Dictionary<string, T> _nameMap;
        private static readonly Dictionary<string, T> _enumMemberMap;
        private static readonly Dictionary<long, T> _valueMap;

        static FlexibleEnumJsonConverterInner()
        {
            _nameMap = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
            _enumMemberMap = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
            _valueMap = new Dictionary<long, T>();

            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var name = field.Name;
                var enumValue = (T)field.GetValue(null)!;

                // When several members share one value, they overwrite each other in _valueMap and
                // whichever field is processed last wins for that number. _nameMap keeps every
                // alias.
                _nameMap[name] = enumValue;
                // Values are kept as long, so uint and long members fit.
                var intVal = Convert.ToInt64(enumValue);
                _valueMap[intVal] = enumValue;

                // 处理 [EnumMember(Value="某个自定义字符串")]
                var memberAttr = field.GetCustomAttribute<EnumMemberAttribute>();
                if (memberAttr?.Value is not null)
                {
                    _enumMemberMap[memberAttr.Value] = enumValue;
                }
            }
        }

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.Number:
                    // Non-integer or out-of-range numbers throw from GetInt64 rather than giving
                    // the message below.
                    var intVal = reader.GetInt64();
                    // Only declared values are accepted. For an enum {A=1, B=2}, the number 3
                    // throws, including a combination of flags.
                    if (_valueMap.TryGetValue(intVal, out var enumByInt))
                        return enumByInt;
                    throw new JsonException($"Cannot parse {typeof(T).Name} from numeric value {intVal}");

                case JsonTokenType.String:
                    var strVal = reader.GetString();

                    // 先匹配 [EnumMember], 再匹配枚举名称, 最后尝试数值字符串
                    if (_enumMemberMap.TryGetValue(strVal, out var memberVal))
                        return memberVal;

                    if (_nameMap.TryGetValue(strVal, out var nameVal))
                        return nameVal;

                    // Numeric text such as "2" resolves to the member with value 2, but only after
                    // EnumMember and name lookups have failed.
                    if (long.TryParse(strVal, out var parsedInt) &&
                        _valueMap.TryGetValue(parsedInt, out var byIntStr))
                    {
                        return byIntStr;
                    }

                    throw new JsonException($"Cannot parse {typeof(T).Name} from string value '{strVal}'");
            }

            throw new JsonException($"Unsupported token type for enum deserialization: {reader.TokenType}");
        }

        /// <summary>
        /// This writes the field name rather than any EnumMember value, so a value read through
        /// [EnumMember(Value="x")] is written back under its field name. Undeclared values come out
        /// however ToString renders them.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            // 此处只简单返回枚举的 ToString()
            writer.WriteStringValue(value.ToString());
        }
    }
}
