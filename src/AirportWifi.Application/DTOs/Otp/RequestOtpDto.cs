/*
 * Input asking for a verification code to be texted to a mobile number.
 */
namespace AirportWifi.Application.DTOs.Otp;

public class RequestOtpDto
{
    public string MobileNumber { get; set; }
}
