/*
 * Exposes create, update and soft-delete endpoints for wireless access points, each tied to a
 * lounge that must exist. Every write follows the same order: check the lounge or access point,
 * change the tracked entity, save through the shared DbContext, then record an audit entry. Audit
 * entries come after the save, so they describe changes that have already been stored. Responses
 * are built by ToDto, which takes the lounge name from the lounge the action already loaded. The
 * class-level policy and each action's own policy both apply, so callers must satisfy both.
 */
using AirportWifi.Application.DTOs.Lounges;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Entities;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/access-points")]
[Authorize(Policy = "RequireHelpDesk")]
public class AccessPointsController : ControllerBase
{
    private readonly AirportWifiDbContext _db;
    private readonly IAuditLogger _auditLogger;

    public AccessPointsController(AirportWifiDbContext db, IAuditLogger auditLogger)
    {
        _db = db;
        _auditLogger = auditLogger;
    }

    [HttpPost]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<AccessPointDto>>> Create([FromBody] CreateAccessPointDto request, CancellationToken cancellationToken)
    {
        // The lounge id comes from the request body, so a missing lounge gives 400 Bad Request
        // rather than 404, and nothing is written.
        var lounge = await _db.Lounges.FindAsync(new object[] { request.LoungeId }, cancellationToken);
        if (lounge is null) return BadRequest(ApiResponse<AccessPointDto>.Fail("The selected lounge could not be found."));

        // A new access point always starts offline with no heartbeat time; only Update can set it
        // online.
        var accessPoint = new AccessPoint
        {
            Name = request.Name,
            SsidBroadcast = request.SsidBroadcast,
            MacAddress = request.MacAddress,
            IpAddress = request.IpAddress,
            Location = request.Location,
            LoungeId = request.LoungeId,
            IsOnline = false
        };
        _db.AccessPoints.Add(accessPoint);
        await _db.SaveChangesAsync(cancellationToken);

        // The Id is read after SaveChangesAsync, so any key generated on save is the one logged.
        // If logging throws, the access point is already saved.
        await _auditLogger.LogAsync("Create", "AccessPoint", accessPoint.Id.ToString(),
            newValues: new { accessPoint.Name, accessPoint.SsidBroadcast, accessPoint.MacAddress, accessPoint.IpAddress, accessPoint.LoungeId },
            cancellationToken: cancellationToken);

        return Ok(ApiResponse<AccessPointDto>.Ok(ToDto(accessPoint, lounge.Name), "Access point created."));
    }

    [HttpPut("{id:int}")]
    [Authorize(Policy = "RequireLoungeManager")]
    public async Task<ActionResult<ApiResponse<AccessPointDto>>> Update(int id, [FromBody] UpdateAccessPointDto request, CancellationToken cancellationToken)
    {
        // The access point is checked before the lounge, so an unknown id returns 404 even when
        // the lounge is also invalid.
        var accessPoint = await _db.AccessPoints.FirstOrDefaultAsync(ap => ap.Id == id, cancellationToken);
        if (accessPoint is null) return NotFound(ApiResponse<AccessPointDto>.Fail("Access point not found."));

        var lounge = await _db.Lounges.FindAsync(new object[] { request.LoungeId }, cancellationToken);
        if (lounge is null) return BadRequest(ApiResponse<AccessPointDto>.Fail("The selected lounge could not be found."));

        // The old values are copied into an anonymous object before the assignments below
        // overwrite the tracked entity. Without this copy the audit entry would show only the new
        // values.
        var oldValues = new
        {
            accessPoint.Name,
            accessPoint.SsidBroadcast,
            accessPoint.MacAddress,
            accessPoint.IpAddress,
            accessPoint.LoungeId,
            accessPoint.IsOnline
        };

        accessPoint.Name = request.Name;
        accessPoint.SsidBroadcast = request.SsidBroadcast;
        accessPoint.MacAddress = request.MacAddress;
        accessPoint.IpAddress = request.IpAddress;
        accessPoint.Location = request.Location;
        accessPoint.LoungeId = request.LoungeId;
        accessPoint.IsOnline = request.IsOnline;
        // Marking the point online stamps the current UTC time; marking it offline keeps the
        // previous heartbeat. For example, a point last seen at 09:00 and updated to offline at
        // 10:00 still reports 09:00.
        accessPoint.LastHeartbeatAt = request.IsOnline ? DateTime.UtcNow : accessPoint.LastHeartbeatAt;
        accessPoint.UpdatedAt = DateTime.UtcNow;
        await _db.SaveChangesAsync(cancellationToken);

        await _auditLogger.LogAsync("Update", "AccessPoint", accessPoint.Id.ToString(),
            oldValues: oldValues,
            newValues: new { request.Name, request.SsidBroadcast, request.MacAddress, request.IpAddress, request.LoungeId, request.IsOnline },
            cancellationToken: cancellationToken);

        return Ok(ApiResponse<AccessPointDto>.Ok(ToDto(accessPoint, lounge.Name), "Access point updated."));
    }

    [HttpDelete("{id:int}")]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<object>>> Delete(int id, CancellationToken cancellationToken)
    {
        var accessPoint = await _db.AccessPoints.FirstOrDefaultAsync(ap => ap.Id == id, cancellationToken);
        if (accessPoint is null) return NotFound(ApiResponse<object>.Fail("Access point not found."));

        // This is a soft delete. The row stays and is flagged deleted, and it is forced offline so
        // it no longer reports as live.
        accessPoint.IsDeleted = true;
        accessPoint.IsOnline = false;
        accessPoint.UpdatedAt = DateTime.UtcNow;
        await _db.SaveChangesAsync(cancellationToken);

        // Only the name and lounge are kept as old values, which is enough to identify what was
        // removed.
        await _auditLogger.LogAsync("Delete", "AccessPoint", accessPoint.Id.ToString(),
            oldValues: new { accessPoint.Name, accessPoint.LoungeId },
            cancellationToken: cancellationToken);

        return Ok(ApiResponse<object>.Ok(new { }, "Access point deleted."));
    }

    /// <summary>
    /// The lounge name is passed in by the caller rather than read from the entity, so no
    /// navigation property needs to be loaded.
    /// </summary>
    private static AccessPointDto ToDto(AccessPoint accessPoint, string loungeName) => new()
    {
        Id = accessPoint.Id,
        Name = accessPoint.Name,
        SsidBroadcast = accessPoint.SsidBroadcast,
        MacAddress = accessPoint.MacAddress,
        IpAddress = accessPoint.IpAddress,
        Location = accessPoint.Location,
        LoungeId = accessPoint.LoungeId,
        LoungeName = loungeName,
        IsOnline = accessPoint.IsOnline,
        LastHeartbeatAt = accessPoint.LastHeartbeatAt
    };
}
