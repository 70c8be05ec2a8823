namespace AirportWifi.Application.DTOs;

/// <summary>
/// A user as shown outward: identity and contact fields, active flag, creation time and role names.
/// Roles starts as an empty list rather than null.
/// </summary>
public class UserDto
{
    public string Id { get; set; }
    public string? UserName { get; set; }
    public string? Email { get; set; }
    public string? FullName { get; set; }
    public string? PhoneNumber { get; set; }
    public bool IsActive { get; set; }
    public IList<string> Roles { get; set; } = new List<string>();
    public DateTime CreatedAt { get; set; }
}
