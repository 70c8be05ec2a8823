namespace AirportWifi.Application.DTOs.Reports;

/// <summary>
/// Overall sign-in success and failure totals, plus a per-method breakdown list.
/// </summary>
public class AuthReportDto
{
    public int Success { get; set; }
    public int Failure { get; set; }
    public List<AuthMethodBreakdownDto> ByMethod { get; set; } = new();
}
