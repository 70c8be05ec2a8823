/*
 * Airport lounge with an optional terminal, location and capacity, an active flag that defaults to
 * true, and the access points it holds.
 */
using AirportWifi.Domain.Common;

namespace AirportWifi.Domain.Entities;

public class Lounge : BaseEntity
{
    public string Name { get; set; } = null!;
    public string? Terminal { get; set; }
    public string? Location { get; set; }
    public int? Capacity { get; set; }
    public bool IsActive { get; set; } = true;

    public string? ManagerUserId { get; set; }

    public ICollection<AccessPoint> AccessPoints { get; set; } = new List<AccessPoint>();
}
