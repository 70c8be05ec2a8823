/*
 * Lets airport admins view and change key-value system settings stored in the Settings table.
 * Reading first inserts any of the six built-in keys that are missing, taking values from
 * Defaults, Categories and Descriptions, so the list always includes them. Updating accepts only
 * keys already stored and checks numeric keys and the SMS provider name against fixed rules. It
 * then saves the new value and records the old and new values in the audit log.
 */
using AirportWifi.Application.DTOs;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Constants;
using AirportWifi.Domain.Entities;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/[controller]")]
[Authorize(Policy = AppPolicies.RequireAirportAdmin)]
public class SettingsController : ControllerBase
{
    private readonly AirportWifiDbContext _db;
    private readonly IAuditLogger _auditLogger;

    public SettingsController(AirportWifiDbContext db, IAuditLogger auditLogger)
    {
        _db = db;
        _auditLogger = auditLogger;
    }

    /// <summary>
    /// Built-in keys and their starting values. Each key here also has an entry in Categories and
    /// Descriptions.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> Defaults = new Dictionary<string, string>
    {
        ["Otp.ExpiryMinutes"] = "5",
        ["Otp.MaxAttempts"] = "5",
        ["Session.IdleTimeoutMinutes"] = "15",
        ["Session.MaxDurationMinutes"] = "240",
        ["Session.MaxConcurrentDevices"] = "2",
        ["Sms.ProviderName"] = "MSG91"
    };

    private static readonly IReadOnlyDictionary<string, string> Categories = new Dictionary<string, string>
    {
        ["Otp.ExpiryMinutes"] = "OTP",
        ["Otp.MaxAttempts"] = "OTP",
        ["Session.IdleTimeoutMinutes"] = "Session",
        ["Session.MaxDurationMinutes"] = "Session",
        ["Session.MaxConcurrentDevices"] = "Session",
        ["Sms.ProviderName"] = "SMS"
    };

    private static readonly IReadOnlyDictionary<string, string> Descriptions = new Dictionary<string, string>
    {
        ["Otp.ExpiryMinutes"] = "Minutes before a generated SMS OTP expires.",
        ["Otp.MaxAttempts"] = "Maximum verification attempts per OTP request.",
        ["Session.IdleTimeoutMinutes"] = "Minutes of inactivity before a Wi-Fi session is marked idle.",
        ["Session.MaxDurationMinutes"] = "Absolute maximum duration of a Wi-Fi session.",
        ["Session.MaxConcurrentDevices"] = "Maximum concurrent devices per authenticated identity.",
        ["Sms.ProviderName"] = "Active SMS provider."
    };

    /// <summary>
    /// Keys whose value must be a whole number above zero.
    /// </summary>
    private static readonly string[] KnownNumericKeys =
    {
        "Otp.ExpiryMinutes",
        "Otp.MaxAttempts",
        "Session.IdleTimeoutMinutes",
        "Session.MaxDurationMinutes",
        "Session.MaxConcurrentDevices"
    };

    /// <summary>
    /// Allowed values for Sms.ProviderName, compared case-insensitively in Update.
    /// </summary>
    private static readonly string[] KnownSmsProviders = { "Twilio", "MSG91", "Textlocal" };

    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<SettingDto>>>> GetAll(CancellationToken cancellationToken)
    {
        // Make sure defaults exist for settings that the server expects.
        await SeedMissingDefaultsAsync(cancellationToken);

        // Results are sorted by Category and then by Key, so settings of one category are listed
        // together.
        var settings = await _db.Settings
            .OrderBy(s => s.Category).ThenBy(s => s.Key)
            .Select(s => new SettingDto
            {
                Id = s.Id,
                Key = s.Key,
                Value = s.Value,
                Category = s.Category,
                Description = s.Description
            })
            .ToListAsync(cancellationToken);

        return Ok(ApiResponse<List<SettingDto>>.Ok(settings));
    }

    [HttpPut("{key}")]
    public async Task<ActionResult<ApiResponse<SettingDto>>> Update(string key, [FromBody] UpdateSettingDto request, CancellationToken cancellationToken)
    {
        // Only keys already stored can be updated. A built-in key is stored only after GetAll has
        // seeded it, so an update before that returns 404.
        var setting = await _db.Settings.FirstOrDefaultAsync(s => s.Key == key, cancellationToken);
        if (setting is null)
        {
            return NotFound(ApiResponse<SettingDto>.Fail($"Setting \"{key}\" was not found."));
        }

        // For example, "15" passes, while "0", "-3", "1.5" or "abc" are rejected. Keys in neither
        // this list nor the provider check accept any value.
        if (KnownNumericKeys.Contains(key) && (!int.TryParse(request.Value, out var numeric) || numeric <= 0))
        {
            return BadRequest(ApiResponse<SettingDto>.Fail($"\"{key}\" must be a positive whole number."));
        }

        // The match ignores case, but the value is saved as sent, so a provider name in different
        // casing is stored in that casing.
        if (key == "Sms.ProviderName" && !KnownSmsProviders.Contains(request.Value, StringComparer.OrdinalIgnoreCase))
        {
            return BadRequest(ApiResponse<SettingDto>.Fail($"\"{key}\" must be one of: {string.Join(", ", KnownSmsProviders)}."));
        }

        // The old value is kept for the audit entry written after the save.
        var oldValue = setting.Value;
        setting.Value = request.Value;
        setting.UpdatedAt = DateTime.UtcNow;

        await _db.SaveChangesAsync(cancellationToken);

        await _auditLogger.LogAsync("Update", nameof(Setting), key,
            new { Value = oldValue }, new { Value = request.Value }, cancellationToken);

        return Ok(ApiResponse<SettingDto>.Ok(new SettingDto
        {
            Id = setting.Id,
            Key = setting.Key,
            Value = setting.Value,
            Category = setting.Category,
            Description = setting.Description
        }, "Setting updated."));
    }

    /// <summary>
    /// Reads every stored key and adds a row for each Defaults key not among them, saving all
    /// additions in one call. When nothing is missing it returns without writing.
    /// </summary>
    private async Task SeedMissingDefaultsAsync(CancellationToken cancellationToken)
    {
        var existingKeys = await _db.Settings.Select(s => s.Key).ToListAsync(cancellationToken);
        var missing = Defaults.Keys.Except(existingKeys).ToList();

        if (missing.Count == 0)
        {
            return;
        }

        foreach (var key in missing)
        {
            _db.Settings.Add(new Setting
            {
                Key = key,
                Value = Defaults[key],
                Category = Categories.GetValueOrDefault(key),
                Description = Descriptions.GetValueOrDefault(key)
            });
        }

        await _db.SaveChangesAsync(cancellationToken);
    }
}
