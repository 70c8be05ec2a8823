/*
 * Returns the 200 most recent authentication attempts, newest first, to help-desk users. The
 * ordering, row limit and projection into DTOs are all applied inside the query, so only the
 * selected columns and rows are loaded.
 */
using AirportWifi.Application.DTOs;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/authentication-logs")]
[Authorize(Policy = "RequireHelpDesk")]
public class AuthenticationLogsController : ControllerBase
{
    private const int MaxRows = 200;

    private readonly AirportWifiDbContext _db;

    public AuthenticationLogsController(AirportWifiDbContext db)
    {
        _db = db;
    }

    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<AuthenticationLogDto>>>> GetAll(CancellationToken cancellationToken)
    {
        var result = await _db.AuthenticationLogs
            .OrderByDescending(l => l.CreatedAt)
            .Take(MaxRows)
            .Select(l => new AuthenticationLogDto
            {
                Id = l.Id,
                UserId = l.UserId,
                Method = l.Method.ToString(),
                Result = l.Result.ToString(),
                Identifier = l.Identifier,
                DeviceMacAddress = l.DeviceMacAddress,
                IpAddress = l.IpAddress,
                UserAgent = l.UserAgent,
                FailureReason = l.FailureReason,
                CreatedAt = l.CreatedAt
            })
            .ToListAsync(cancellationToken);

        return Ok(ApiResponse<List<AuthenticationLogDto>>.Ok(result));
    }
}
