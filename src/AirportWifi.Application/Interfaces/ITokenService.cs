/*
 * Issues access tokens with their UTC expiry from a user's id, name and roles, and creates refresh
 * tokens. It also reads claims from an expired access token, yielding null when no principal is
 * obtained.
 */
using System.Collections.Generic;
using System.Security.Claims;

namespace AirportWifi.Application.Interfaces
{
    public interface ITokenService
    {
        (string Token, DateTime ExpiresAtUtc) GenerateAccessToken(string userId, string userName, IEnumerable<string> roles);
        string GenerateRefreshToken();
        ClaimsPrincipal? GetPrincipalFromExpiredToken(string token);
    }
}
