using AirportWifi.Domain.Common;

namespace AirportWifi.Domain.Entities;

/// <summary>
/// One row per change made by a staff user; old and new values are JSON.
/// </summary>
public class AuditLog : BaseEntity
{
    public string? UserId { get; set; }
    public string Action { get; set; } = null!;
    public string EntityName { get; set; } = null!;
    public string? EntityId { get; set; }
    public string? OldValues { get; set; }
    public string? NewValues { get; set; }
    public string? IpAddress { get; set; }
}
