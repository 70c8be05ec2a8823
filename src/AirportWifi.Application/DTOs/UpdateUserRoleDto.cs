namespace AirportWifi.Application.DTOs;

/// <summary>
/// Input naming the single role to assign to a user.
/// </summary>
public class UpdateUserRoleDto
{
    public string Role { get; set; }
}
