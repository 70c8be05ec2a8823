namespace AirportWifi.Application.DTOs.Reports;

/// <summary>
/// Success and failure counts of SMS sends for a report.
/// </summary>
public class SmsReportDto
{
    public int Success { get; set; }
    public int Failure { get; set; }
}
