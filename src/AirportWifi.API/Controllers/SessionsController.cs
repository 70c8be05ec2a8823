/*
 * Lets help-desk staff browse recent Wi-Fi sessions and lets lounge managers end one. Listing
 * reads up to MaxRows sessions, newest first, then resolves user display names in one batch query
 * and shapes each row with ToDto. Disconnecting marks the session ended, saves it, writes an audit
 * entry with the old and new status, and returns the updated row, using a single-user name lookup
 * for the same ToDto.
 */
using AirportWifi.Application.DTOs;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Constants;
using AirportWifi.Domain.Entities;
using AirportWifi.Domain.Enums;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/sessions")]
[Authorize(Policy = AppPolicies.RequireHelpDesk)]
public class SessionsController : ControllerBase
{
    /// <summary>
    /// Upper bound on rows returned by GetAll. It is applied after ordering, so the list keeps the
    /// most recent 300 sessions.
    /// </summary>
    private const int MaxRows = 300;

    private readonly AirportWifiDbContext _db;
    private readonly UserManager<ApplicationUser> _userManager;
    private readonly IAuditLogger _auditLogger;

    public SessionsController(
        AirportWifiDbContext db,
        UserManager<ApplicationUser> userManager,
        IAuditLogger auditLogger)
    {
        _db = db;
        _userManager = userManager;
        _auditLogger = auditLogger;
    }

    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<WifiSessionDto>>>> GetAll([FromQuery] string? status, CancellationToken cancellationToken)
    {
        var query = _db.WifiSessions.OrderByDescending(s => s.StartedAt).AsQueryable();

        // Status is matched case-insensitively, so any casing of a SessionStatus name filters. A
        // value that does not parse leaves the list unfiltered instead of returning an error.
        if (!string.IsNullOrWhiteSpace(status) && Enum.TryParse<SessionStatus>(status, true, out var parsedStatus))
        {
            query = query.Where(s => s.Status == parsedStatus);
        }

        var sessions = await query.Take(MaxRows).ToListAsync(cancellationToken);

        // Collecting distinct non-null user ids lets one query fetch every name. That query is
        // skipped when no session has a user.
        var userIds = sessions.Where(s => s.UserId != null).Select(s => s.UserId).Distinct().ToList();
        var userNames = userIds.Count == 0
            ? new Dictionary<string, string>()
            : await _userManager.Users.Where(u => userIds.Contains(u.Id)).ToDictionaryAsync(u => u.Id, u => u.FullName, cancellationToken);

        return Ok(ApiResponse<List<WifiSessionDto>>.Ok(sessions.Select(s => ToDto(s, userNames)).ToList()));
    }

    /// <summary>
    /// This policy applies on top of the class-level help-desk policy, and ASP.NET Core requires
    /// both to pass before Disconnect runs.
    /// </summary>
    [HttpPost("{id:int}/disconnect")]
    [Authorize(Policy = AppPolicies.RequireLoungeManager)]
    public async Task<ActionResult<ApiResponse<WifiSessionDto>>> Disconnect(int id, CancellationToken cancellationToken)
    {
        var session = await _db.WifiSessions.FirstOrDefaultAsync(s => s.Id == id, cancellationToken);
        if (session is null)
        {
            return NotFound(ApiResponse<WifiSessionDto>.Fail("Session not found."));
        }

        // Sessions that are already Disconnected or Expired are rejected, so only sessions in some
        // other status are changed and audited.
        if (session.Status is SessionStatus.Disconnected or SessionStatus.Expired)
        {
            return BadRequest(ApiResponse<WifiSessionDto>.Fail("This session is already disconnected."));
        }

        // The prior status is captured before the change so the audit entry can record it.
        var oldStatus = session.Status;

        session.Status = SessionStatus.Disconnected;
        session.EndedAt = DateTime.UtcNow;
        session.UpdatedAt = DateTime.UtcNow;

        await _db.SaveChangesAsync(cancellationToken);

        // The audit entry is written only after the save succeeds, so a failed save leaves no
        // audit entry.
        await _auditLogger.LogAsync("Disconnect", nameof(WifiSession), session.Id.ToString(),
            new { Status = oldStatus.ToString() }, new { Status = SessionStatus.Disconnected.ToString() }, cancellationToken);

        var userNames = new Dictionary<string, string>();
        if (session.UserId != null)
        {
            var user = await _userManager.FindByIdAsync(session.UserId);
            if (user != null) userNames[user.Id] = user.FullName;
        }

        return Ok(ApiResponse<WifiSessionDto>.Ok(ToDto(session, userNames), "Session disconnected."));
    }

    /// <summary>
    /// Builds the response row, with enum values rendered as their names. UserName is null when the
    /// session has no user or when its id is absent from userNames.
    /// </summary>
    private static WifiSessionDto ToDto(WifiSession session, IReadOnlyDictionary<string, string> userNames) => new()
    {
        Id = session.Id,
        UserId = session.UserId,
        UserName = session.UserId != null ? userNames.GetValueOrDefault(session.UserId) : null,
        AuthMethod = session.AuthMethod.ToString(),
        DeviceMacAddress = session.DeviceMacAddress,
        IpAddress = session.IpAddress,
        NasIpAddress = session.NasIpAddress,
        AccessPointId = session.AccessPointId,
        Status = session.Status.ToString(),
        StartedAt = session.StartedAt,
        LastActivityAt = session.LastActivityAt,
        EndedAt = session.EndedAt,
        ExpiresAt = session.ExpiresAt,
        BytesUploaded = session.BytesUploaded,
        BytesDownloaded = session.BytesDownloaded
    };
}
