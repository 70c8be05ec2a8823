/*
 * Carries one sign-in attempt: method, result, the identifier used, device and client details, a
 * failure reason where one applies, and the time.
 */
namespace AirportWifi.Application.DTOs;

public class AuthenticationLogDto
{
    public int Id { get; set; }
    public string? UserId { get; set; }
    public string Method { get; set; }
    public string Result { get; set; }
    public string? Identifier { get; set; }
    public string? DeviceMacAddress { get; set; }
    public string? IpAddress { get; set; }
    public string? UserAgent { get; set; }
    public string? FailureReason { get; set; }
    public DateTime CreatedAt { get; set; }
}
