/*
 * Input pairing a mobile number with the code the passenger typed.
 */
namespace AirportWifi.Application.DTOs.Otp;

public class VerifyOtpDto
{
    public string MobileNumber { get; set; }
    public string Code { get; set; }
}
