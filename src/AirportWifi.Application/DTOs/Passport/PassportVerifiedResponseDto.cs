/*
 * Returned after passport sign-in: the new session's id and its expiry.
 */
namespace AirportWifi.Application.DTOs.Passport;

public class PassportVerifiedResponseDto
{
    public int SessionId { get; set; }
    public DateTime ExpiresAt { get; set; }
}
