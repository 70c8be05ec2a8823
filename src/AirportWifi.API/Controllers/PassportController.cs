/*
 * Exposes one anonymous POST endpoint that passes a passport verification request, with the
 * caller's remote IP or null, to IPassportService and wraps the result in a success envelope.
 */
using AirportWifi.Application.DTOs.Passport;
using AirportWifi.Application.Interfaces;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/passport")]
[AllowAnonymous]
public class PassportController : ControllerBase
{
    private readonly IPassportService _passportService;

    public PassportController(IPassportService passportService) => _passportService = passportService;

    [HttpPost("verify")]
    public async Task<ActionResult<ApiResponse<PassportVerifiedResponseDto>>> Verify(
        [FromBody] VerifyPassportDto request,
        CancellationToken cancellationToken)
    {
        var result = await _passportService.VerifyAsync(request, HttpContext.Connection.RemoteIpAddress?.ToString(), cancellationToken);
        // No status check happens here, so any rejection has to come from the service call
        // throwing.
        return Ok(ApiResponse<PassportVerifiedResponseDto>.Ok(result, "Verified."));
    }
}
