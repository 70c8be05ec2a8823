/*
 * Builds one summary report for admins over a rolling window of calendar days that ends today in
 * UTC. Session start times are loaded once and reused for both the daily trend and the hour-of-day
 * buckets. SMS and authentication logs are counted in memory from the same start bound, while
 * lounge availability is a snapshot of the current state. All sections go into one
 * ReportsSummaryDto, which is returned inside an ApiResponse.
 */
using AirportWifi.Application.DTOs.Reports;
using AirportWifi.Domain.Enums;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/reports")]
[Authorize(Policy = "RequireAirportAdmin")]
public class ReportsController : ControllerBase
{
    private readonly AirportWifiDbContext _db;

    public ReportsController(AirportWifiDbContext db)
    {
        _db = db;
    }

    [HttpGet("summary")]
    public async Task<ActionResult<ApiResponse<ReportsSummaryDto>>> GetSummary(
        [FromQuery] int days,
        CancellationToken cancellationToken)
    {
        // Zero or negative days falls back to 30, and larger values are capped, so days=500 gives
        // 365 and days=7 gives 7.
        var window = days <= 0 ? 30 : Math.Clamp(days, 1, 365);
        var now = DateTime.UtcNow;
        var today = now.Date;
        // Start is midnight of the first day, so the window covers exactly `window` calendar days
        // including today; window=7 on the 10th starts at midnight on the 4th.
        var start = today.AddDays(-(window - 1));

        // Session trend — group by calendar date, fill missing days with 0
        var sessionDates = await _db.WifiSessions
            .Where(s => s.StartedAt >= start)
            .Select(s => s.StartedAt)
            .ToListAsync(cancellationToken);

        // Keys are midnight DateTime values, which is what lets the lookup in the loop below match
        // the loop variable d.
        var bySessionDate = sessionDates
            .GroupBy(d => d.Date)
            .ToDictionary(g => g.Key, g => g.Count());

        var trend = new List<DailyCountDto>();
        // Emits one entry per day in ascending order, with zero for days that have no sessions, so
        // the trend always holds `window` entries.
        for (var d = start; d <= today; d = d.AddDays(1))
        {
            trend.Add(new DailyCountDto
            {
                Date = d,
                Count = bySessionDate.GetValueOrDefault(d, 0)
            });
        }

        // Peak hours — 24 fixed buckets in UTC
        var hourCounts = sessionDates
            .GroupBy(d => d.Hour)
            .ToDictionary(g => g.Key, g => g.Count());

        // Always yields 24 entries for hours 0 to 23, taken from StartedAt, so quiet hours still
        // appear with zero.
        var peakHours = Enumerable.Range(0, 24)
            .Select(h => new HourlyCountDto
            {
                Hour = h,
                Count = hourCounts.GetValueOrDefault(h, 0)
            })
            .ToList();

        // SMS results
        var smsResults = await _db.SmsLogs
            .Where(l => l.CreatedAt >= start)
            .Select(l => l.Result)
            .ToListAsync(cancellationToken);

        // Counts only results equal to Success or Failure; any other LogResult value is left out
        // of both totals.
        var sms = new SmsReportDto
        {
            Success = smsResults.Count(r => r == LogResult.Success),
            Failure = smsResults.Count(r => r == LogResult.Failure)
        };

        // Auth — both the per-method table AND the overall totals come from
        // this one query, so the two can never disagree.
        var authLogs = await _db.AuthenticationLogs
            .Where(l => l.CreatedAt >= start)
            .Select(l => new { l.Method, l.Result })
            .ToListAsync(cancellationToken);

        // ByMethod is ordered busiest method first, and each method's name comes from the enum's
        // ToString.
        var authentication = new AuthReportDto
        {
            Success = authLogs.Count(r => r.Result == LogResult.Success),
            Failure = authLogs.Count(r => r.Result == LogResult.Failure),
            ByMethod = authLogs
                .GroupBy(r => r.Method)
                .Select(g => new AuthMethodBreakdownDto
                {
                    Method = g.Key.ToString(),
                    Success = g.Count(r => r.Result == LogResult.Success),
                    Failure = g.Count(r => r.Result == LogResult.Failure)
                })
                .OrderByDescending(m => m.Success + m.Failure)
                .ToList()
        };

        // Lounge usage — a snapshot of availability that does not depend on `days`; deleted lounges are left out
        var lounges = await _db.Lounges
            .Where(l => !l.IsDeleted)
            .Include(l => l.AccessPoints)
            .OrderBy(l => l.Name)
            .ToListAsync(cancellationToken);

        var loungeUsage = lounges.Select(l =>
        {
            // Include loads every access point, so soft-deleted ones are dropped here before the
            // total and online counts are taken.
            var accessPoints = l.AccessPoints.Where(ap => !ap.IsDeleted).ToList();
            return new LoungeUsageDto
            {
                LoungeName = l.Name,
                Terminal = l.Terminal,
                TotalAccessPoints = accessPoints.Count,
                OnlineAccessPoints = accessPoints.Count(ap => ap.IsOnline),
                Capacity = l.Capacity,
                IsActive = l.IsActive
            };
        }).ToList();

        var summary = new ReportsSummaryDto
        {
            Days = window,
            SessionTrend = trend,
            PeakHours = peakHours,
            Sms = sms,
            Authentication = authentication,
            LoungeUsage = loungeUsage
        };

        return Ok(ApiResponse<ReportsSummaryDto>.Ok(summary));
    }
}
