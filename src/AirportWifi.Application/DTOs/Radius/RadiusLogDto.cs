namespace AirportWifi.Application.DTOs.Radius;

/// <summary>
/// One logged RADIUS packet: its type and result, the user, access server and device involved, an
/// optional linked session, and the raw attributes as text.
/// </summary>
public class RadiusLogDto
{
    public int Id { get; set; }
    public string PacketType { get; set; }
    public string? UserId { get; set; }
    public string? NasIpAddress { get; set; }
    public string? DeviceMacAddress { get; set; }
    public int? WifiSessionId { get; set; }
    public string Result { get; set; }
    public string? RawAttributes { get; set; }
    public DateTime CreatedAt { get; set; }
}
