namespace AirportWifi.Application.DTOs.Reports;

/// <summary>
/// Bundles every report section for a period of Days. Each list and section starts empty rather
/// than null, so a caller can fill only some of them.
/// </summary>
public class ReportsSummaryDto
{
    public int Days { get; set; }
    public List<DailyCountDto> SessionTrend { get; set; } = new();
    public List<HourlyCountDto> PeakHours { get; set; } = new();
    public SmsReportDto Sms { get; set; } = new();
    public AuthReportDto Authentication { get; set; } = new();
    public List<LoungeUsageDto> LoungeUsage { get; set; } = new();
}
