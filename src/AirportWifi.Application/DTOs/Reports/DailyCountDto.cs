namespace AirportWifi.Application.DTOs.Reports;

/// <summary>
/// One point of a daily trend: a date and its count.
/// </summary>
public class DailyCountDto
{
    public DateTime Date { get; set; }
    public int Count { get; set; }
}
