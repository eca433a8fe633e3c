namespace Scada.Data.Models;

/// <summary>
/// Represents a time range, ordered by its start time, then by its end time.
/// </summary>
public readonly struct TimeRange : IComparable<TimeRange>
{
    public TimeRange(DateTime startTime, DateTime endTime, bool endInclusive)
    {
        StartTime = startTime;
        EndTime = endTime;
        EndInclusive = endInclusive;
    }

    public DateTime StartTime { get; }

    public DateTime EndTime { get; }

    /// <summary>
    /// Gets a value indicating whether the end time belongs to the range.
    /// </summary>
    public bool EndInclusive { get; }

    public int CompareTo(TimeRange other)
    {
        int result = StartTime.CompareTo(other.StartTime);
        return result != 0 ? result : EndTime.CompareTo(other.EndTime);
    }
}
