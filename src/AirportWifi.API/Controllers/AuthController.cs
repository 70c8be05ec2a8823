/*
 * Forwards login, token refresh, token revocation and user registration to the auth service and
 * wraps each result in the standard response envelope. Login and refresh are open to anonymous
 * callers; revocation needs any signed-in user, and registration needs an airport admin. Each
 * action returns 200 with a fixed message whenever the service call completes, so reporting
 * failures is left to the service.
 */
using AirportWifi.Application.DTOs;
using AirportWifi.Application.DTOs.Auth;
using AirportWifi.Application.Interfaces;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/[controller]")]
public class AuthController : ControllerBase
{
    private readonly IAuthService _authService;

    public AuthController(IAuthService authService)
    {
        _authService = authService;
    }

    [HttpPost("login")]
    [AllowAnonymous]
    public async Task<ActionResult<ApiResponse<LoginResponseDto>>> Login([FromBody] LoginRequestDto request, CancellationToken cancellationToken)
    {
        // The client's remote IP is passed along and may be null when the connection has no remote
        // address.
        var response = await _authService.LoginAsync(request, HttpContext.Connection.RemoteIpAddress?.ToString(), cancellationToken);
        return Ok(ApiResponse<LoginResponseDto>.Ok(response, "Login successful."));
    }

    [HttpPost("refresh-token")]
    [AllowAnonymous]
    public async Task<ActionResult<ApiResponse<LoginResponseDto>>> RefreshToken([FromBody] RefreshTokenRequestDto request, CancellationToken cancellationToken)
    {
        // Refresh is anonymous because the caller's access token may already have expired; the
        // refresh token in the body serves as the credential.
        var response = await _authService.RefreshTokenAsync(request, HttpContext.Connection.RemoteIpAddress?.ToString(), cancellationToken);
        return Ok(ApiResponse<LoginResponseDto>.Ok(response, "Token refreshed."));
    }

    [HttpPost("revoke-token")]
    [Authorize]
    public async Task<ActionResult<ApiResponse<object>>> RevokeToken([FromBody] string refreshToken, CancellationToken cancellationToken)
    {
        await _authService.RevokeRefreshTokenAsync(refreshToken, cancellationToken);
        return Ok(ApiResponse<object>.Ok(new { }, "Token revoked."));
    }

    [HttpPost("register")]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<UserDto>>> Register([FromBody] RegisterUserDto request, CancellationToken cancellationToken)
    {
        var user = await _authService.RegisterAsync(request, cancellationToken);
        return Ok(ApiResponse<UserDto>.Ok(user, "User registered."));
    }
}
