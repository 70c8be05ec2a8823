/*
 * Record of one RADIUS packet, holding its type, its result, the NAS and device addresses, an
 * optional session link, and the raw attributes as text.
 */
using AirportWifi.Domain.Common;
using AirportWifi.Domain.Enums;

namespace AirportWifi.Domain.Entities;

public class RadiusLog : BaseEntity
{
    public RadiusPacketType PacketType { get; set; }
    public string? UserId { get; set; }
    public string? NasIpAddress { get; set; }
    public string? DeviceMacAddress { get; set; }
    public int? WifiSessionId { get; set; }
    public WifiSession? WifiSession { get; set; }
    public LogResult Result { get; set; }
    public string? RawAttributes { get; set; }
}
