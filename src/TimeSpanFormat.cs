/// <summary>
/// How a time span is written: every unit it has ("2d 3h 5m"), or the largest only ("2d").
/// </summary>
public enum TimeSpanFormat
{
    Full,
    LargestUnit,
}
