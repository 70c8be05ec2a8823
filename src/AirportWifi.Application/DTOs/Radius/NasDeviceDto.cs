namespace AirportWifi.Application.DTOs.Radius;

/// <summary>
/// Outward view of a network access device. It carries only a flag for whether a shared secret is
/// set, never the secret itself.
/// </summary>
public class NasDeviceDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string IpAddress { get; set; }
    public string VendorType { get; set; }
    public bool IsActive { get; set; }
    public bool HasSharedSecret { get; set; }
    public DateTime CreatedAt { get; set; }
}
