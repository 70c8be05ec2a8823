/*
 * Records who changed what. Each call adds one audit row built from the action, the entity's name
 * and id, and optional old and new values, then saves it. The user and IP come from the current
 * request through ICurrentUserService.
 */
using System.Text.Json;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Entities;
using AirportWifi.Infrastructure.Data;

namespace AirportWifi.Infrastructure.Services;

/// <summary>
/// Writes one AuditLog row per call, stamped with the signed-in user and the caller's IP, and saves
/// it at once.
/// </summary>
public class AuditLogger : IAuditLogger
{
    private readonly AirportWifiDbContext _db;
    private readonly ICurrentUserService _currentUser;

    public AuditLogger(AirportWifiDbContext db, ICurrentUserService currentUser)
    {
        _db = db;
        _currentUser = currentUser;
    }

    public async Task LogAsync(string action, string entityName, string entityId, object? oldValues = null, object? newValues = null, CancellationToken cancellationToken = default)
    {
        // Old and new values are stored as JSON text, or left null when not given; UserId is null
        // when nobody is signed in.
        _db.AuditLogs.Add(new AuditLog
        {
            UserId = _currentUser.UserId,
            Action = action,
            EntityName = entityName,
            EntityId = entityId,
            OldValues = oldValues is null ? null : JsonSerializer.Serialize(oldValues),
            NewValues = newValues is null ? null : JsonSerializer.Serialize(newValues),
            IpAddress = _currentUser.IpAddress
        });

        // The save runs on the request's shared context, so it also writes any other changes still
        // pending there.
        await _db.SaveChangesAsync(cancellationToken);
    }
}
