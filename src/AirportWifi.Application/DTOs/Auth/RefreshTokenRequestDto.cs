/*
 * Carries the access and refresh token pair that IAuthService.RefreshTokenAsync takes to issue new
 * tokens.
 */
namespace AirportWifi.Application.DTOs.Auth
{
    public class RefreshTokenRequestDto
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
