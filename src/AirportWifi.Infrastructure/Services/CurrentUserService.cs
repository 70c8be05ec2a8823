/*
 * Reads the signed-in user's id, name and roles from the current request's claims, and the
 * caller's remote IP. Outside a request or without a signed-in user, the id and name are null, the
 * IP is an empty string and the roles are an empty sequence.
 */
using System.Security.Claims;
using AirportWifi.Application.Interfaces;
using Microsoft.AspNetCore.Http;

namespace AirportWifi.Infrastructure.Services;

public class CurrentUserService : ICurrentUserService
{
    private readonly IHttpContextAccessor _httpContextAccessor;

    public CurrentUserService(IHttpContextAccessor httpContextAccessor)
    {
        _httpContextAccessor = httpContextAccessor;
    }

    private ClaimsPrincipal? User => _httpContextAccessor.HttpContext?.User;

    public string? UserId => User?.FindFirstValue(ClaimTypes.NameIdentifier);

    public string? UserName => User?.Identity?.Name;

    public string IpAddress => _httpContextAccessor.HttpContext?.Connection.RemoteIpAddress?.ToString() ?? string.Empty;

    public IEnumerable<string> Roles => User?.FindAll(ClaimTypes.Role).Select(c => c.Value) ?? Enumerable.Empty<string>();
}
