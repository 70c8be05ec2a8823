/*
 * Exposes two anonymous POST endpoints for a one-time verification code flow. One asks IOtpService
 * to send a code and the other passes a submitted code to it for checking. Both forward the
 * caller's remote IP as a string, which is null when the connection reports no address.
 */
using AirportWifi.Application.DTOs.Otp;
using AirportWifi.Application.Interfaces;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/otp")]
[AllowAnonymous]
public class OtpController : ControllerBase
{
    private readonly IOtpService _otpService;

    public OtpController(IOtpService otpService) => _otpService = otpService;

    [HttpPost("request")]
    public async Task<ActionResult<ApiResponse<object>>> RequestOtp([FromBody] RequestOtpDto request, CancellationToken cancellationToken)
    {
        await _otpService.RequestOtpAsync(request, HttpContext.Connection.RemoteIpAddress?.ToString(), cancellationToken);
        // The data is an empty object, so clients rely only on the message text.
        return Ok(ApiResponse<object>.Ok(new { }, "Verification code sent."));
    }

    [HttpPost("verify")]
    public async Task<ActionResult<ApiResponse<OtpVerifiedResponseDto>>> Verify(
        [FromBody] VerifyOtpDto request,
        CancellationToken cancellationToken)
    {
        // A failed check can only surface as an exception from this call, because the action
        // itself always builds an Ok response.
        var result = await _otpService.VerifyOtpAsync(request, HttpContext.Connection.RemoteIpAddress?.ToString(), cancellationToken);
        return Ok(ApiResponse<OtpVerifiedResponseDto>.Ok(result, "Verified."));
    }
}
