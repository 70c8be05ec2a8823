/*
 * Exposes the current caller's identity: user id and name (both may be null), IP address and
 * roles.
 */
using System.Collections.Generic;

namespace AirportWifi.Application.Interfaces
{
    public interface ICurrentUserService
    {
        string? UserId { get; }
        string? UserName { get; }
        string IpAddress { get; }
        IEnumerable<string> Roles { get; }
    }
}
