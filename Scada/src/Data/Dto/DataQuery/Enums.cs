/*
 * Enums used by the query requests. Integer values are fixed explicitly, and EnumMember gives each
 * value a lowercase name for text serializers.
 */
using System.Runtime.Serialization;

namespace Scada.Data.Dto.DataQuery;

public enum QueryMode
{
    [EnumMember(Value = "range")]
    Range = 0,
    [EnumMember(Value = "recent")]
    Recent = 1,
    [EnumMember(Value = "all")]
    All = 2
}

public enum Unit
{
    [EnumMember(Value = "minute")]
    Minute = 0,
    [EnumMember(Value = "hour")]
    Hour = 1,
    [EnumMember(Value = "day")]
    Day = 2,
    [EnumMember(Value = "month")]
    Month = 3,
    [EnumMember(Value = "year")]
    Year = 4,
    /// <summary>
    /// Second takes value 5, so numeric order does not follow unit length. The GetRange step
    /// functions throw for it, and only CalcTimeSpan accepts it.
    /// </summary>
    [EnumMember(Value = "second")]
    Second = 5
}

public enum OrderType
{
    [EnumMember(Value = "asc")]
    Asc = 0,
    [EnumMember(Value = "desc")]
    Desc = 1
}
