/*
 * Gives callers who meet the help-desk policy a read-only list of RADIUS log records. The
 * controller queries the database context directly, with no service layer in between, and projects
 * each row into a DTO. Packet type and result are returned as their string names.
 */
using AirportWifi.Application.DTOs.Radius;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/radius-logs")]
[Authorize(Policy = "RequireHelpDesk")]
public class RadiusLogsController : ControllerBase
{
    /// <summary>
    /// Changing this value changes the largest response the endpoint can return.
    /// </summary>
    private const int MaxRows = 200;
    private readonly AirportWifiDbContext _db;

    public RadiusLogsController(AirportWifiDbContext db) => _db = db;

    /// <summary>
    /// Returns the most recent RADIUS log entries,
    /// newest first, capped at 200 rows.
    /// </summary>
    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<RadiusLogDto>>>> GetAll(CancellationToken cancellationToken)
    {
        // Sorting comes before Take so that the cap keeps the newest rows; ToListAsync runs the
        // whole query once.
        var logs = await _db.RadiusLogs
            .OrderByDescending(l => l.CreatedAt)
            .Take(MaxRows)
            .Select(l => new RadiusLogDto
            {
                Id = l.Id,
                PacketType = l.PacketType.ToString(),
                UserId = l.UserId,
                NasIpAddress = l.NasIpAddress,
                DeviceMacAddress = l.DeviceMacAddress,
                WifiSessionId = l.WifiSessionId,
                Result = l.Result.ToString(),
                RawAttributes = l.RawAttributes,
                CreatedAt = l.CreatedAt
            })
            .ToListAsync(cancellationToken);

        return Ok(ApiResponse<List<RadiusLogDto>>.Ok(logs));
    }
}
