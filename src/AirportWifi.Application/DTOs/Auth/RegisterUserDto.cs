namespace AirportWifi.Application.DTOs.Auth;

/// <summary>
/// A new staff account with one of the four roles.
/// </summary>
public class RegisterUserDto
{
    public string UserName { get; set; } = null!;
    public string Email { get; set; } = null!;
    public string FullName { get; set; } = null!;
    public string? PhoneNumber { get; set; }
    public string Password { get; set; } = null!;
    public string Role { get; set; } = null!;
}
