/*
 * Carries the user name and password sent to IAuthService.LoginAsync.
 */
namespace AirportWifi.Application.DTOs.Auth
{
    public class LoginRequestDto
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
