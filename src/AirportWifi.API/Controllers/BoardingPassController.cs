/*
 * Lets anonymous callers submit a boarding pass for verification. The request and the client's
 * remote IP, which may be null, are passed to the boarding-pass service, and the result is
 * returned with a fixed "Verified." message.
 */
using AirportWifi.Application.DTOs.BoardingPass;
using AirportWifi.Application.Interfaces;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/boarding-pass")]
[AllowAnonymous]
public class BoardingPassController : ControllerBase
{
    private readonly IBoardingPassService _boardingPassService;

    public BoardingPassController(IBoardingPassService boardingPassService)
    {
        _boardingPassService = boardingPassService;
    }

    [HttpPost("verify")]
    public async Task<ActionResult<ApiResponse<BoardingPassVerifiedResponseDto>>> Verify([FromBody] VerifyBoardingPassDto request, CancellationToken cancellationToken)
    {
        var result = await _boardingPassService.VerifyAsync(request, HttpContext.Connection.RemoteIpAddress?.ToString(), cancellationToken);
        return Ok(ApiResponse<BoardingPassVerifiedResponseDto>.Ok(result, "Verified."));
    }
}
