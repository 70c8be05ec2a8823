namespace AirportWifi.Application.DTOs.Radius;

/// <summary>
/// Input for registering a network access device, including its shared secret and vendor type.
/// </summary>
public class CreateNasDeviceDto
{
    public string Name { get; set; }
    public string IpAddress { get; set; }
    public string SharedSecret { get; set; }
    public string VendorType { get; set; }
}
