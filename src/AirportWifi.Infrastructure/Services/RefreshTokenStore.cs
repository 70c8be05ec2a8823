/*
 * Persists refresh tokens per user. AuthService stores one at sign-in, checks and rotates it on
 * refresh, and revokes it on demand. Each write saves at once on the shared context.
 */
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Entities;
using AirportWifi.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace AirportWifi.Infrastructure.Services;

public class RefreshTokenStore : IRefreshTokenStore
{
    private readonly AirportWifiDbContext _db;
    private readonly IConfiguration _configuration;

    public RefreshTokenStore(AirportWifiDbContext db, IConfiguration configuration)
    {
        _db = db;
        _configuration = configuration;
    }

    public async Task StoreAsync(string userId, string refreshToken, string ipAddress, CancellationToken cancellationToken = default)
    {
        Add(userId, refreshToken, ipAddress);
        await _db.SaveChangesAsync(cancellationToken);
    }

    public async Task<bool> IsValidAsync(string userId, string refreshToken, CancellationToken cancellationToken = default)
    {
        var stored = await _db.RefreshTokens.FirstOrDefaultAsync(t => t.UserId == userId && t.Token == refreshToken, cancellationToken);
        // False when no row matches the user and token pair; otherwise the row's own IsActive
        // decides.
        return stored is { IsActive: true };
    }

    public async Task RotateAsync(string userId, string oldRefreshToken, string newRefreshToken, string ipAddress, CancellationToken cancellationToken = default)
    {
        // FirstAsync throws when no row matches, so callers check IsValidAsync first.
        var old = await _db.RefreshTokens.FirstAsync(t => t.UserId == userId && t.Token == oldRefreshToken, cancellationToken);
        // The old row is revoked and linked to its successor, and the one save below writes both
        // changes together with the new row.
        old.RevokedAt = DateTime.UtcNow;
        old.ReplacedByToken = newRefreshToken;
        Add(userId, newRefreshToken, ipAddress);
        await _db.SaveChangesAsync(cancellationToken);
    }

    public async Task RevokeAsync(string refreshToken, CancellationToken cancellationToken = default)
    {
        var stored = await _db.RefreshTokens.FirstOrDefaultAsync(t => t.Token == refreshToken, cancellationToken);
        // Revoking an unknown or already revoked token does nothing, so repeating a revoke changes
        // nothing.
        if (stored is null || stored.RevokedAt is not null)
        {
            return;
        }

        stored.RevokedAt = DateTime.UtcNow;
        await _db.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// New tokens live for Jwt:RefreshTokenDays days, 7 when unset; with the default, a token
    /// issued now expires seven days later.
    /// </summary>
    private void Add(string userId, string refreshToken, string ipAddress) =>
        _db.RefreshTokens.Add(new RefreshToken
        {
            UserId = userId,
            Token = refreshToken,
            ExpiresAt = DateTime.UtcNow.AddDays(_configuration.GetValue("Jwt:RefreshTokenDays", 7)),
            CreatedByIp = ipAddress
        });
}
