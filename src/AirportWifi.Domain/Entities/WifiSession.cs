/*
 * A user's Wi-Fi session, recording how they signed in, their device and network addresses, the
 * start, last activity, end and expiry times, byte counters and status.
 */
using AirportWifi.Domain.Common;
using AirportWifi.Domain.Enums;

namespace AirportWifi.Domain.Entities;

public class WifiSession : BaseEntity
{
    public string UserId { get; set; } = null!;
    public AuthMethod AuthMethod { get; set; }
    public string? DeviceMacAddress { get; set; }
    public string? IpAddress { get; set; }
    public string? NasIpAddress { get; set; }
    public string? AccessPointId { get; set; }

    /// <summary>
    /// Defaults to the construction time in UTC, and Status likewise starts as Active.
    /// </summary>
    public DateTime StartedAt { get; set; } = DateTime.UtcNow;
    public DateTime? LastActivityAt { get; set; }
    public DateTime? EndedAt { get; set; }
    public DateTime ExpiresAt { get; set; }

    /// <summary>
    /// These counters are long, so totals above 2 GB in either direction still fit.
    /// </summary>
    public long BytesUploaded { get; set; }
    public long BytesDownloaded { get; set; }

    public SessionStatus Status { get; set; } = SessionStatus.Active;
}
