namespace AirportWifi.Application.DTOs;

/// <summary>
/// One SMS send record. In the OTP flow, Message holds the text with the code masked, along with
/// the provider's message id or error details.
/// </summary>
public class SmsLogDto
{
    public int Id { get; set; }
    public string MobileNumber { get; set; }
    public string? Message { get; set; }
    public string? Provider { get; set; }
    public string Result { get; set; }
    public string? ProviderMessageId { get; set; }
    public string? ErrorDetails { get; set; }
    public DateTime CreatedAt { get; set; }
}
