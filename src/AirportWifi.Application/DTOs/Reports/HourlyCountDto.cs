namespace AirportWifi.Application.DTOs.Reports;

/// <summary>
/// A count for one hour of the day, used for peak-hour figures.
/// </summary>
public class HourlyCountDto
{
    public int Hour { get; set; }
    public int Count { get; set; }
}
