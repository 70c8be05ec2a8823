/*
 * Returned after a correct code: the new session's id and its expiry time.
 */
namespace AirportWifi.Application.DTOs.Otp;

public class OtpVerifiedResponseDto
{
    public int SessionId { get; set; }
    public DateTime ExpiresAt { get; set; }
}
