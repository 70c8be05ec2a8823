/*
 * Token pair handed back by sign-in and refresh, with ExpiresAt as the access token's UTC expiry.
 */
namespace AirportWifi.Application.DTOs.Auth;

public class LoginResponseDto
{
    public string AccessToken { get; set; } = null!;
    public DateTime ExpiresAt { get; set; }
    public string RefreshToken { get; set; } = null!;
}
