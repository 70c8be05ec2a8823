/*
 * Exposes lounge records over HTTP. Callers passing the help-desk policy can list lounges, and
 * airport admins can create, update and soft-delete them. Each write saves through the database
 * context first and only then writes an audit entry, so the logged Id is the key the database
 * assigned. Manager display names come from the Identity user store, not from the lounge row.
 * GetAll builds one name map covering every lounge, while the write actions build a one-entry map
 * through ManagerLookupAsync. Both paths feed ToDto, which also drops soft-deleted access points
 * from the response.
 */
using AirportWifi.Application.DTOs.Lounges;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Entities;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

/// <summary>
/// Lounge management, including personnel assignment and the access points
/// that belong to each lounge. Service desk reads; Airport Admin writes.
/// </summary>
[ApiController]
[Route("api/lounges")]
[Authorize(Policy = "RequireHelpDesk")]
public class LoungesController : ControllerBase
{
    private readonly AirportWifiDbContext _db;
    private readonly UserManager<ApplicationUser> _userManager;
    private readonly IAuditLogger _auditLogger;

    public LoungesController(
        AirportWifiDbContext db,
        UserManager<ApplicationUser> userManager,
        IAuditLogger auditLogger)
    {
        _db = db;
        _userManager = userManager;
        _auditLogger = auditLogger;
    }

    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<LoungeDto>>>> GetAll(CancellationToken cancellationToken)
    {
        // Soft-deleted lounges are left out here; access points are eagerly loaded so ToDto can
        // list them, and soft-deleted ones are filtered out there, not in the query.
        var lounges = await _db.Lounges
            .Where(l => !l.IsDeleted)
            .Include(l => l.AccessPoints)
            .OrderBy(l => l.Name)
            .ToListAsync(cancellationToken);

        // Resolve manager display names in one round trip rather than per
        // lounge.
        var managerIds = lounges
            .Where(l => l.ManagerUserId != null)
            .Select(l => l.ManagerUserId!)
            .Distinct()
            .ToList();

        // When no lounge has a manager, the user store is not queried at all; otherwise one query
        // fetches every distinct id, so three lounges sharing two managers give a two-entry map. A
        // manager id with no matching user simply gets no entry, and ToDto then leaves ManagerName
        // null.
        var managers = managerIds.Count == 0
            ? new Dictionary<string, string>()
            : await _userManager.Users
                .Where(u => managerIds.Contains(u.Id))
                .ToDictionaryAsync(u => u.Id, u => u.FullName, cancellationToken);

        var result = lounges.Select(l => ToDto(l, managers)).ToList();
        return Ok(ApiResponse<List<LoungeDto>>.Ok(result));
    }

    [HttpPost]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<LoungeDto>>> Create(
        [FromBody] CreateLoungeDto request, CancellationToken cancellationToken)
    {
        // A null manager id is accepted and means the lounge has no manager; a non-null id must
        // resolve to an existing user, or the request is rejected before anything is written.
        if (request.ManagerUserId is not null)
        {
            var manager = await _userManager.FindByIdAsync(request.ManagerUserId);
            if (manager is null)
            {
                return BadRequest(ApiResponse<LoungeDto>.Fail(
                    "The selected manager could not be found."));
            }
        }

        // A new lounge always starts active, whatever the request holds, because IsActive is not
        // read from it.
        var lounge = new Lounge
        {
            Name = request.Name,
            Terminal = request.Terminal,
            Location = request.Location,
            Capacity = request.Capacity,
            ManagerUserId = request.ManagerUserId,
            IsActive = true
        };

        _db.Lounges.Add(lounge);
        // Saving before the audit call means lounge.Id already holds the generated key when it is
        // logged.
        await _db.SaveChangesAsync(cancellationToken);
        await _auditLogger.LogAsync("Create", nameof(Lounge), lounge.Id.ToString(),
            newValues: new { lounge.Name, lounge.Terminal, lounge.Location, lounge.Capacity,
                lounge.ManagerUserId },
            cancellationToken: cancellationToken);

        // The manager name is fetched again through the same helper Update uses, rather than
        // reusing the user found during validation.
        return Ok(ApiResponse<LoungeDto>.Ok(
            ToDto(lounge, await ManagerLookupAsync(lounge, cancellationToken)),
            "Lounge created."));
    }

    [HttpPut("{id:int}")]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<LoungeDto>>> Update(
        int id, [FromBody] UpdateLoungeDto request, CancellationToken cancellationToken)
    {
        // Access points are eagerly loaded only so that ToDto can list them in the returned DTO.
        var lounge = await _db.Lounges.Include(l => l.AccessPoints)
            .FirstOrDefaultAsync(l => l.Id == id, cancellationToken);
        if (lounge is null)
        {
            return NotFound(ApiResponse<LoungeDto>.Fail("Lounge not found."));
        }

        // Same manager rule as Create: null clears the manager, and an unknown id is rejected
        // before any field changes.
        if (request.ManagerUserId is not null)
        {
            var manager = await _userManager.FindByIdAsync(request.ManagerUserId);
            if (manager is null)
            {
                return BadRequest(ApiResponse<LoungeDto>.Fail(
                    "The selected manager could not be found."));
            }
        }

        // The snapshot must be taken before the assignments below, since they change the same
        // tracked entity and the audit entry needs the prior values.
        var oldValues = new
        {
            lounge.Name, lounge.Terminal, lounge.Location, lounge.Capacity,
            lounge.IsActive, lounge.ManagerUserId
        };

        lounge.Name = request.Name;
        lounge.Terminal = request.Terminal;
        lounge.Location = request.Location;
        lounge.Capacity = request.Capacity;
        lounge.IsActive = request.IsActive;
        // Every field is overwritten from the request, so callers must send the full set of values
        // and not only the changed ones; a null ManagerUserId removes the manager.
        lounge.ManagerUserId = request.ManagerUserId;
        lounge.UpdatedAt = DateTime.UtcNow;
        await _db.SaveChangesAsync(cancellationToken);

        await _auditLogger.LogAsync("Update", nameof(Lounge), lounge.Id.ToString(),
            oldValues: oldValues,
            newValues: new { request.Name, request.Terminal, request.Location, request.Capacity,
                request.IsActive, request.ManagerUserId },
            cancellationToken: cancellationToken);

        return Ok(ApiResponse<LoungeDto>.Ok(
            ToDto(lounge, await ManagerLookupAsync(lounge, cancellationToken)),
            "Lounge updated."));
    }

    /// <summary>
    /// Soft-delete. Also soft-deletes the lounge's access points and marks
    /// them offline.
    /// </summary>
    [HttpDelete("{id:int}")]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<object>>> Delete(
        int id, CancellationToken cancellationToken)
    {
        // Access points are included so the loop below can flag each one, and without the Include
        // they would not be loaded here.
        var lounge = await _db.Lounges.Include(l => l.AccessPoints)
            .FirstOrDefaultAsync(l => l.Id == id, cancellationToken);
        if (lounge is null)
        {
            return NotFound(ApiResponse<object>.Fail("Lounge not found."));
        }

        // The row is kept and only flagged, which is what lets GetAll's IsDeleted filter hide it;
        // IsActive is cleared as well.
        lounge.IsDeleted = true;
        lounge.IsActive = false;
        lounge.UpdatedAt = DateTime.UtcNow;

        // Each child access point is flagged deleted and offline on the tracked entities, so the
        // single SaveChangesAsync below commits the lounge and its access points together.
        foreach (var ap in lounge.AccessPoints)
        {
            ap.IsDeleted = true;
            ap.IsOnline = false;
            ap.UpdatedAt = DateTime.UtcNow;
        }

        await _db.SaveChangesAsync(cancellationToken);
        await _auditLogger.LogAsync("Delete", nameof(Lounge), lounge.Id.ToString(),
            oldValues: new { lounge.Name, lounge.Terminal, lounge.Location },
            cancellationToken: cancellationToken);

        // An empty object is returned as data so the response keeps the same ApiResponse shape as
        // the other actions.
        return Ok(ApiResponse<object>.Ok(new { }, "Lounge deleted."));
    }

    /// <summary>
    /// Resolves one lounge's manager display name, if any. Used by the
    /// write actions; GetAll resolves in bulk instead of calling this per
    /// row, since it has the full result set in hand already.
    /// </summary>
    private async Task<Dictionary<string, string>> ManagerLookupAsync(
        Lounge lounge, CancellationToken cancellationToken)
    {
        // No manager yields an empty map, and ToDto never consults it in that case because it
        // checks ManagerUserId for null first.
        if (lounge.ManagerUserId is null)
        {
            return new Dictionary<string, string>();
        }

        var manager = await _userManager.FindByIdAsync(lounge.ManagerUserId);
        // A manager id that no longer resolves also yields an empty map, so ManagerName comes out
        // null instead of the call failing.
        return manager is null
            ? new Dictionary<string, string>()
            : new Dictionary<string, string> { [manager.Id] = manager.FullName };
    }

    /// <summary>
    /// ManagerName is read from the supplied map with GetValueOrDefault, so a missing entry gives
    /// null. Access points flagged deleted are dropped here, the rest are sorted by name, and each
    /// one carries its parent lounge's name as LoungeName.
    /// </summary>
    private static LoungeDto ToDto(Lounge lounge, IReadOnlyDictionary<string, string> managers) =>
        new()
        {
            Id = lounge.Id,
            Name = lounge.Name,
            Terminal = lounge.Terminal,
            Location = lounge.Location,
            Capacity = lounge.Capacity,
            IsActive = lounge.IsActive,
            ManagerUserId = lounge.ManagerUserId,
            ManagerName = lounge.ManagerUserId is null
                ? null : managers.GetValueOrDefault(lounge.ManagerUserId),
            AccessPoints = lounge.AccessPoints
                .Where(ap => !ap.IsDeleted)
                .OrderBy(ap => ap.Name)
                .Select(ap => new AccessPointDto
                {
                    Id = ap.Id,
                    Name = ap.Name,
                    SsidBroadcast = ap.SsidBroadcast,
                    MacAddress = ap.MacAddress,
                    IpAddress = ap.IpAddress,
                    Location = ap.Location,
                    LoungeId = ap.LoungeId,
                    LoungeName = lounge.Name,
                    IsOnline = ap.IsOnline,
                    LastHeartbeatAt = ap.LastHeartbeatAt
                }).ToList()
        };
}
