/*
 * One Wi-Fi session as shown outward: how it was authenticated, the device, client and
 * access-server addresses, status, timeline and traffic counters. LastActivityAt and EndedAt are
 * nullable, while ExpiresAt is always set; the sign-in services derive it from
 * Session.MaxDurationMinutes.
 */
namespace AirportWifi.Application.DTOs;

public class WifiSessionDto
{
    public int Id { get; set; }
    public string? UserId { get; set; }
    public string? UserName { get; set; }
    public string AuthMethod { get; set; }
    public string DeviceMacAddress { get; set; }
    public string? IpAddress { get; set; }
    public string? NasIpAddress { get; set; }
    public string? AccessPointId { get; set; }
    public string Status { get; set; }
    public DateTime StartedAt { get; set; }
    public DateTime? LastActivityAt { get; set; }
    public DateTime? EndedAt { get; set; }
    public DateTime ExpiresAt { get; set; }
    public long BytesUploaded { get; set; }
    public long BytesDownloaded { get; set; }
}
