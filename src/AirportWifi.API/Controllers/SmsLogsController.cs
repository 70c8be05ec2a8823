/*
 * Returns the newest SMS send records to help-desk staff, at most MaxRows of them. Rows are
 * projected into SmsLogDto inside the database query, with the result enum shown as its name.
 */
using AirportWifi.Application.DTOs;
using AirportWifi.Domain.Constants;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/sms-logs")]
[Authorize(Policy = AppPolicies.RequireHelpDesk)]
public class SmsLogsController : ControllerBase
{
    /// <summary>
    /// Cap of 200 rows, taken after sorting by CreatedAt descending so the most recent records are
    /// kept.
    /// </summary>
    private const int MaxRows = 200;

    private readonly AirportWifiDbContext _db;

    public SmsLogsController(AirportWifiDbContext db)
    {
        _db = db;
    }

    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<SmsLogDto>>>> GetAll(CancellationToken cancellationToken)
    {
        // Because the projection is part of the query, only the mapped columns are read.
        var logs = await _db.SmsLogs
            .OrderByDescending(l => l.CreatedAt)
            .Take(MaxRows)
            .Select(l => new SmsLogDto
            {
                Id = l.Id,
                MobileNumber = l.MobileNumber,
                Message = l.Message,
                Provider = l.Provider,
                Result = l.Result.ToString(),
                ProviderMessageId = l.ProviderMessageId,
                ErrorDetails = l.ErrorDetails,
                CreatedAt = l.CreatedAt
            })
            .ToListAsync(cancellationToken);

        return Ok(ApiResponse<List<SmsLogDto>>.Ok(logs));
    }
}
