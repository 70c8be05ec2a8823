/*
 * Handles staff sign-in, refresh-token rotation and revocation, and registration on top of
 * Identity's UserManager. Sign-in and refresh both end in IssueTokensAsync, which builds an access
 * token with the user's current roles plus a fresh refresh token. That refresh token is then
 * stored or rotated through IRefreshTokenStore. Every sign-in attempt is written to the
 * authentication log before the outcome is acted on. A successful registration is written to the
 * audit log.
 */
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using AirportWifi.Application.DTOs;
using AirportWifi.Application.DTOs.Auth;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Constants;
using AirportWifi.Domain.Entities;
using AirportWifi.Domain.Enums;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Exceptions;
using Microsoft.AspNetCore.Identity;

namespace AirportWifi.Infrastructure.Services;

/// <summary>
/// Staff sign-in on Identity. A refused request throws AuthenticationFailedException (401); a
/// registration that Identity rejects throws ValidationException (400).
/// </summary>
public class AuthService : IAuthService
{
    /// <summary>
    /// Shared by the logged failure reason and the choice of client message, so a disabled account
    /// can be told apart from bad credentials.
    /// </summary>
    private const string InactiveReason = "User is inactive.";

    private readonly UserManager<ApplicationUser> _userManager;
    private readonly ITokenService _tokenService;
    private readonly IRefreshTokenStore _refreshTokenStore;
    private readonly IAuditLogger _auditLogger;
    private readonly AirportWifiDbContext _db;

    public AuthService(
        UserManager<ApplicationUser> userManager,
        ITokenService tokenService,
        IRefreshTokenStore refreshTokenStore,
        IAuditLogger auditLogger,
        AirportWifiDbContext db)
    {
        _userManager = userManager;
        _tokenService = tokenService;
        _refreshTokenStore = refreshTokenStore;
        _auditLogger = auditLogger;
        _db = db;
    }

    public async Task<LoginResponseDto> LoginAsync(LoginRequestDto request, string ipAddress, CancellationToken cancellationToken = default)
    {
        var user = await _userManager.FindByNameAsync(request.UserName);
        // Checks run in order and the first that fails names the reason: an inactive user who also
        // types a wrong password is logged with the wrong-password reason, and no password check
        // is made for an unknown user.
        var failureReason = user is null ? "Unknown user."
            : !await _userManager.CheckPasswordAsync(user, request.Password) ? "Wrong password."
            : !user.IsActive ? InactiveReason
            : null;

        // One authentication log row per attempt, successful or not.
        _db.AuthenticationLogs.Add(new AuthenticationLog
        {
            UserId = user?.Id,
            Method = AuthMethod.AdminCredential,
            Result = failureReason is null ? LogResult.Success : LogResult.Failure,
            Identifier = request.UserName,
            IpAddress = ipAddress,
            FailureReason = failureReason
        });
        // Saved before any throw so failed attempts stay in the log.
        await _db.SaveChangesAsync(cancellationToken);

        if (failureReason is not null)
        {
            // Unknown user and wrong password give the client the same message; only the disabled
            // case says so.
            throw new AuthenticationFailedException(
                failureReason == InactiveReason ? "This account is disabled." : "Invalid user name or password.");
        }

        // A null failure reason means every check passed, so the user was found.
        var response = await IssueTokensAsync(user!);
        await _refreshTokenStore.StoreAsync(user!.Id, response.RefreshToken, ipAddress, cancellationToken);
        return response;
    }

    public async Task<LoginResponseDto> RefreshTokenAsync(RefreshTokenRequestDto request, string ipAddress, CancellationToken cancellationToken = default)
    {
        // The access token may already be expired; its other checks still apply, and a token that
        // fails them yields no user id.
        var userId = _tokenService.GetPrincipalFromExpiredToken(request.AccessToken)?.FindFirstValue(ClaimTypes.NameIdentifier);
        var user = userId is null ? null : await _userManager.FindByIdAsync(userId);

        // The refresh token must belong to the user named in the access token and still be active
        // in the store; every failure gives the same 401 message.
        if (user is null || !user.IsActive || !await _refreshTokenStore.IsValidAsync(user.Id, request.RefreshToken, cancellationToken))
        {
            throw new AuthenticationFailedException("Invalid or expired refresh token.");
        }

        var response = await IssueTokensAsync(user);
        // Rotation revokes the presented refresh token, so sending it a second time is refused.
        await _refreshTokenStore.RotateAsync(user.Id, request.RefreshToken, response.RefreshToken, ipAddress, cancellationToken);
        return response;
    }

    public Task RevokeRefreshTokenAsync(string refreshToken, CancellationToken cancellationToken = default) =>
        _refreshTokenStore.RevokeAsync(refreshToken, cancellationToken);

    public async Task<UserDto> RegisterAsync(RegisterUserDto request, CancellationToken cancellationToken = default)
    {
        // The role is checked before any user is created, so an unknown role such as Pilot leaves
        // no account behind.
        if (!Roles.All.Contains(request.Role))
        {
            throw new ValidationException($"Role must be one of: {string.Join(", ", Roles.All)}.");
        }

        var user = new ApplicationUser
        {
            UserName = request.UserName,
            Email = request.Email,
            FullName = request.FullName,
            PhoneNumber = request.PhoneNumber
        };

        var result = await _userManager.CreateAsync(user, request.Password);
        // The role is added only after creation succeeds; whichever step failed supplies the error
        // descriptions joined into the 400 message.
        if (result.Succeeded)
        {
            result = await _userManager.AddToRoleAsync(user, request.Role);
        }

        if (!result.Succeeded)
        {
            throw new ValidationException(string.Join(" ", result.Errors.Select(e => e.Description)));
        }

        await _auditLogger.LogAsync("Create", "User", user.Id,
            newValues: new { user.UserName, user.Email, user.FullName, request.Role },
            cancellationToken: cancellationToken);

        return new UserDto
        {
            Id = user.Id,
            UserName = user.UserName,
            Email = user.Email,
            FullName = user.FullName,
            PhoneNumber = user.PhoneNumber,
            IsActive = user.IsActive,
            Roles = await _userManager.GetRolesAsync(user),
            CreatedAt = user.CreatedAt
        };
    }

    private async Task<LoginResponseDto> IssueTokensAsync(ApplicationUser user)
    {
        var (accessToken, expiresAt) = _tokenService.GenerateAccessToken(user.Id, user.UserName!, await _userManager.GetRolesAsync(user));
        return new LoginResponseDto
        {
            AccessToken = accessToken,
            ExpiresAt = expiresAt,
            RefreshToken = _tokenService.GenerateRefreshToken()
        };
    }
}
