/*
 * Network access server with a name, IP address, hashed shared secret, vendor type and an active
 * flag that defaults to true.
 */
using AirportWifi.Domain.Common;

namespace AirportWifi.Domain.Entities;

public class NASDevice : BaseEntity
{
    public string Name { get; set; } = null!;
    public string IpAddress { get; set; } = null!;
    public string SharedSecretHash { get; set; } = null!;
    public string? VendorType { get; set; }
    public bool IsActive { get; set; } = true;
}
