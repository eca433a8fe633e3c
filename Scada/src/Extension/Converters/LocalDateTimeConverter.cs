using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Scada.Extension.Converters
{



    // —— 序列化时格式化为 yyyy-MM-dd HH:mm:ss ——
    public class LocalDateTimeConverter : JsonConverter<DateTime>
    {
        private readonly string _format;

        private readonly TimeZoneInfo _tz;

        public LocalDateTimeConverter(
            string format = "yyyy-MM-dd HH:mm:ss",
            string? timeZoneId = null)
        {
            // An unknown time zone id throws here at construction.
            _format = format;
            // null 或空字符串统一用 Local，否则按 Id 查
            _tz  = string.IsNullOrEmpty(timeZoneId)
                ? TimeZoneInfo.Local
                : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
        }
        

        // —— 反序列化时把传进来的字符串当成「本地时间」 ——
        public override DateTime Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // GetString throws for non-string tokens such as numbers.
            var str = reader.GetString();
            
            if (string.IsNullOrWhiteSpace(str))
                return default;
            
            
            // 将格式化字符串解析为 _tz 时区的时间
            var localTime = DateTime.Parse(
                str,
                /* no IFormatProvider */ 
                null,
                DateTimeStyles.None);

            // A time without an offset is _tz time, as writes show it, so the pair round-trips.
            return localTime.Kind == DateTimeKind.Unspecified
                ? TimeZoneInfo.ConvertTimeToUtc(localTime, _tz)
                : localTime.ToUniversalTime();
        }
        
        

        public override void Write(
            Utf8JsonWriter writer,
            DateTime value,
            JsonSerializerOptions options)
        {

          // Unspecified values are taken as UTC; Local values are converted from the machine zone.
          DateTime time =  value.Kind switch
            {
                DateTimeKind.Utc => TimeZoneInfo.ConvertTimeFromUtc(value, _tz),
                DateTimeKind.Unspecified => TimeZoneInfo.ConvertTimeFromUtc(
                    DateTime.SpecifyKind(value, DateTimeKind.Utc), 
                    _tz),
                DateTimeKind.Local => TimeZoneInfo.ConvertTime(value, _tz),
                _ => value // 默认情况下直接返回原始时间
            };

            // The default format has no offset, so readers must know the zone used.
            writer.WriteStringValue(time.ToString(_format));

        }
    }
    
}
