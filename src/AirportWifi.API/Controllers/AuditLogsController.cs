/*
 * Returns the 300 most recent audit entries, newest first, to airport admins. Each entry is
 * labelled with the acting user's full name. Names are looked up in one batched query over the
 * distinct user ids rather than once per row.
 */
using AirportWifi.Application.DTOs;
using AirportWifi.Domain.Entities;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/audit-logs")]
[Authorize(Policy = "RequireAirportAdmin")]
public class AuditLogsController : ControllerBase
{
    private const int MaxRows = 300;

    private readonly AirportWifiDbContext _db;
    private readonly UserManager<ApplicationUser> _userManager;

    public AuditLogsController(AirportWifiDbContext db, UserManager<ApplicationUser> userManager)
    {
        _db = db;
        _userManager = userManager;
    }

    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<AuditLogDto>>>> GetAll(CancellationToken cancellationToken)
    {
        var logs = await _db.AuditLogs
            .OrderByDescending(l => l.CreatedAt)
            .Take(MaxRows)
            .ToListAsync(cancellationToken);

        // Entries without a user are skipped, and duplicate ids are removed. For example, 300
        // entries written by 3 users give a lookup of 3 ids.
        var userIds = logs.Where(l => l.UserId != null).Select(l => l.UserId!).Distinct().ToList();
        // When there are no user ids, the database query is skipped entirely.
        var userNames = userIds.Count == 0
            ? new Dictionary<string, string>()
            : await _userManager.Users
                .Where(u => userIds.Contains(u.Id))
                .ToDictionaryAsync(u => u.Id, u => u.FullName, cancellationToken);

        var result = logs.Select(l => new AuditLogDto
        {
            Id = l.Id,
            UserId = l.UserId,
            UserName = l.UserId != null ? userNames.GetValueOrDefault(l.UserId) : null,
            Action = l.Action,
            EntityName = l.EntityName,
            EntityId = l.EntityId,
            OldValues = l.OldValues,
            NewValues = l.NewValues,
            IpAddress = l.IpAddress,
            CreatedAt = l.CreatedAt
        }).ToList();

        return Ok(ApiResponse<List<AuditLogDto>>.Ok(result));
    }
}
