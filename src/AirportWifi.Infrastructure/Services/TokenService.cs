/*
 * Creates signed JWT access tokens and random refresh tokens, and reads back an expired access
 * token during refresh. Issuer, audience and key come from the bearer scheme's own validation
 * parameters, so issued tokens match what the scheme validates.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using AirportWifi.Application.Interfaces;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

namespace AirportWifi.Infrastructure.Services;

/// <summary>
/// Signs access tokens with the bearer scheme's key, issuer and audience; an expired token is read
/// back with the same checks, lifetime aside.
/// </summary>
public class TokenService : ITokenService
{
    private readonly IConfiguration _configuration;
    private readonly IOptionsMonitor<JwtBearerOptions> _jwtOptions;

    public TokenService(IConfiguration configuration, IOptionsMonitor<JwtBearerOptions> jwtOptions)
    {
        _configuration = configuration;
        _jwtOptions = jwtOptions;
    }

    public (string Token, DateTime ExpiresAtUtc) GenerateAccessToken(string userId, string userName, IEnumerable<string> roles)
    {
        var claims = new List<Claim> { new(ClaimTypes.NameIdentifier, userId), new(ClaimTypes.Name, userName) };
        claims.AddRange(roles.Select(role => new Claim(ClaimTypes.Role, role)));

        // Lifetime comes from Jwt:AccessTokenMinutes, 60 when unset; with that default, a token
        // made at 10:00 UTC expires at 11:00.
        var expiresAt = DateTime.UtcNow.AddMinutes(_configuration.GetValue("Jwt:AccessTokenMinutes", 60));
        var parameters = BearerParameters;
        var token = new JwtSecurityToken(
            parameters.ValidIssuer,
            parameters.ValidAudience,
            claims,
            expires: expiresAt,
            signingCredentials: new SigningCredentials(parameters.IssuerSigningKey, SecurityAlgorithms.HmacSha256));

        return (new JwtSecurityTokenHandler().WriteToken(token), expiresAt);
    }

    /// <summary>
    /// The bearer scheme's key, issuer and audience, set up once in Program.
    /// </summary>
    private TokenValidationParameters BearerParameters =>
        _jwtOptions.Get(JwtBearerDefaults.AuthenticationScheme).TokenValidationParameters;

    /// <summary>
    /// 64 random bytes give an 88-character Base64 string.
    /// </summary>
    public string GenerateRefreshToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(64));

    public ClaimsPrincipal? GetPrincipalFromExpiredToken(string token)
    {
        // Cloning leaves the shared bearer parameters untouched; switching lifetime off on them
        // directly would also let expired tokens through ordinary authentication.
        var parameters = BearerParameters.Clone();
        parameters.ValidateLifetime = false;

        try
        {
            return new JwtSecurityTokenHandler().ValidateToken(token, parameters, out _);
        }
        catch (Exception ex) when (ex is SecurityTokenException or ArgumentException)
        {
            // Validation failures of the SecurityTokenException or ArgumentException kinds give
            // null; other exception types are not caught.
            return null;
        }
    }
}
