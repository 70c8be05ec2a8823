namespace AirportWifi.Application.DTOs.Reports;

/// <summary>
/// Success and failure counts for one sign-in method within a report.
/// </summary>
public class AuthMethodBreakdownDto
{
    public string Method { get; set; }
    public int Success { get; set; }
    public int Failure { get; set; }
}
