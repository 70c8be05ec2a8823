namespace AirportWifi.Application.DTOs;

/// <summary>
/// Input that switches a user's active flag on or off.
/// </summary>
public class UpdateUserStatusDto
{
    public bool IsActive { get; set; }
}
