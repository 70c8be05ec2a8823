namespace AirportWifi.Application.Interfaces;

/// <summary>
/// Outcome of one SMS send. OtpService uses Success both to set the log result and to decide
/// whether to throw.
/// </summary>
public class SmsSendResult
{
    public bool Success { get; set; }
    public string? ProviderMessageId { get; set; }
    public string? ErrorDetails { get; set; }
}
