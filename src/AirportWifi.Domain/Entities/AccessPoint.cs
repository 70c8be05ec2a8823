/*
 * Wireless access point record with network identity fields, an optional lounge link, an online
 * flag and the last heartbeat time.
 */
using AirportWifi.Domain.Common;

namespace AirportWifi.Domain.Entities;

public class AccessPoint : BaseEntity
{
    public string Name { get; set; } = null!;
    public string? SsidBroadcast { get; set; }
    public string? MacAddress { get; set; }
    public string? IpAddress { get; set; }
    public string? Location { get; set; }

    /// <summary>
    /// Null here means the access point belongs to no lounge.
    /// </summary>
    public int? LoungeId { get; set; }
    public Lounge? Lounge { get; set; }

    public bool IsOnline { get; set; }
    public DateTime? LastHeartbeatAt { get; set; }
}
