/*
 * Reports service health without authentication. The database check uses CanConnectAsync, which
 * returns false rather than throwing when the database is unreachable.
 */
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/[controller]")]
[AllowAnonymous]
public class HealthController : ControllerBase
{
    private readonly AirportWifiDbContext _db;

    public HealthController(AirportWifiDbContext db)
    {
        _db = db;
    }

    [HttpGet]
    public async Task<ActionResult<ApiResponse<object>>> Get(CancellationToken cancellationToken)
    {
        var canConnect = await _db.Database.CanConnectAsync(cancellationToken);
        var response = new
        {
            status = "healthy",
            database = canConnect,
            timestamp = DateTime.UtcNow
        };

        return Ok(ApiResponse<object>.Ok(response));
    }
}
