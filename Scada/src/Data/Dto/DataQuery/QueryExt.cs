/*
 * Helpers shared by the query requests: splitting a channel entry into code and function parts,
 * and picking the earlier or later of two times.
 */
namespace Scada.Data.Dto.DataQuery;

public static class QueryExt
{
    public static List<string> GetCnlCodes(this QueryStatisticsRequest request)
    {
        return request.Cnls.Select(x => x[..^4]).Distinct().ToList();
    }
    public static (string CnlNum, string CnlFun) GetChannelParts(this string queryInput)
    {
        // Splits an entry into everything before its last four characters and its last three, e.g.
        // "1001_avg" gives ("1001", "avg"); the fourth-from-last character is dropped.
        return (queryInput[..^4], queryInput[^3..]);
    }

    /// <summary>
    /// When the two times are equal, time2 is returned; DateTime.Compare ignores Kind.
    /// </summary>
    public static DateTime GetEarlierTime(DateTime time1, DateTime time2)
    {
        return DateTime.Compare(time1, time2) < 0 ? time1 : time2;
    }

    public static DateTime GetLaterTime(DateTime time1, DateTime time2)
    {
        return DateTime.Compare(time1, time2) > 0 ? time1 : time2;
    }
}
