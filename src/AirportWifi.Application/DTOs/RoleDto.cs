namespace AirportWifi.Application.DTOs;

/// <summary>
/// A role with its id, name, optional description and member count.
/// </summary>
public class RoleDto
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string? Description { get; set; }
    public int UserCount { get; set; }
}
