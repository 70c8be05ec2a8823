namespace AirportWifi.Application.DTOs.Radius;

/// <summary>
/// Edit input for an access device. The secret is optional, and IsActive defaults to true when it
/// is omitted.
/// </summary>
public class UpdateNasDeviceDto
{
    public string Name { get; set; }
    public string IpAddress { get; set; }
    public string VendorType { get; set; }
    public string? SharedSecret { get; set; }
    public bool IsActive { get; set; } = true;
}
