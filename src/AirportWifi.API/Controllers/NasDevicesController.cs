/*
 * Manages RADIUS NAS client records: help-desk callers can list them, and airport admins can
 * create, update and soft-delete them. A shared secret from a request is never stored as given.
 * Hash turns it into a hex SHA-256 digest before it reaches the entity, and ToDto only reports
 * whether a digest exists. As with the other writes, SaveChangesAsync runs before the audit entry
 * so the generated Id is available. Audit payloads leave out both the secret and its digest.
 */
using System.Security.Cryptography;
using System.Text;
using AirportWifi.Application.DTOs.Radius;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Entities;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.API.Controllers;

/// <summary>
/// RADIUS NAS client management. Service desk can see which devices
/// are registered; only Airport Admin changes them.
/// </summary>
[ApiController]
[Route("api/nas-devices")]
[Authorize(Policy = "RequireHelpDesk")]
public class NasDevicesController : ControllerBase
{
    private readonly AirportWifiDbContext _db;
    private readonly IAuditLogger _auditLogger;

    public NasDevicesController(AirportWifiDbContext db, IAuditLogger auditLogger)
    {
        _db = db;
        _auditLogger = auditLogger;
    }

    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<NasDeviceDto>>>> GetAll(
        CancellationToken cancellationToken)
    {
        // Rows are mapped through ToDto after loading, so the stored digest never appears in the
        // listing.
        var devices = await _db.NasDevices.OrderBy(d => d.Name)
            .ToListAsync(cancellationToken);
        return Ok(ApiResponse<List<NasDeviceDto>>.Ok(devices.Select(ToDto).ToList()));
    }

    [HttpPost]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<NasDeviceDto>>> Create(
        [FromBody] CreateNasDeviceDto request, CancellationToken cancellationToken)
    {
        // The secret is hashed on the way in, and a new device always starts active.
        var device = new NASDevice
        {
            Name = request.Name,
            IpAddress = request.IpAddress,
            VendorType = request.VendorType,
            SharedSecretHash = Hash(request.SharedSecret),
            IsActive = true
        };

        _db.NasDevices.Add(device);
        await _db.SaveChangesAsync(cancellationToken);
        // Only name, address and vendor are audited; the secret and its digest are kept out of the
        // log.
        await _auditLogger.LogAsync("Create", "NasDevice", device.Id.ToString(),
            newValues: new { device.Name, device.IpAddress, device.VendorType },
            cancellationToken: cancellationToken);

        return Ok(ApiResponse<NasDeviceDto>.Ok(ToDto(device), "NAS device created."));
    }

    [HttpPut("{id:int}")]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<NasDeviceDto>>> Update(
        int id, [FromBody] UpdateNasDeviceDto request, CancellationToken cancellationToken)
    {
        var device = await _db.NasDevices.FirstOrDefaultAsync(
            d => d.Id == id, cancellationToken);
        if (device is null)
        {
            return NotFound(ApiResponse<NasDeviceDto>.Fail("NAS device not found."));
        }

        // This is captured before the assignments below, because they change the same tracked
        // object that the audit entry compares against.
        var oldValues = new { device.Name, device.IpAddress, device.VendorType, device.IsActive };

        device.Name = request.Name;
        device.IpAddress = request.IpAddress;
        device.VendorType = request.VendorType;
        device.IsActive = request.IsActive;
        device.UpdatedAt = DateTime.UtcNow;

        // Secret is optional on update — blank means "keep the current one".
        // Only the fact of rotation is audited, never the secret itself.
        var secretRotated = !string.IsNullOrEmpty(request.SharedSecret);
        if (secretRotated)
        {
            // The null-forgiving operator is sound here because secretRotated already proved the
            // value non-empty.
            device.SharedSecretHash = Hash(request.SharedSecret!);
        }

        await _db.SaveChangesAsync(cancellationToken);
        await _auditLogger.LogAsync("Update", "NasDevice", device.Id.ToString(),
            oldValues: oldValues,
            newValues: new { request.Name, request.IpAddress, request.VendorType,
                request.IsActive, SecretRotated = secretRotated },
            cancellationToken: cancellationToken);

        return Ok(ApiResponse<NasDeviceDto>.Ok(ToDto(device), "NAS device updated."));
    }

    [HttpDelete("{id:int}")]
    [Authorize(Policy = "RequireAirportAdmin")]
    public async Task<ActionResult<ApiResponse<object>>> Delete(
        int id, CancellationToken cancellationToken)
    {
        var device = await _db.NasDevices.FirstOrDefaultAsync(
            d => d.Id == id, cancellationToken);
        if (device is null)
        {
            return NotFound(ApiResponse<object>.Fail("NAS device not found."));
        }

        // This is a soft delete: the row stays in place, flagged deleted and inactive, and the
        // audit entry keeps its name and address.
        device.IsDeleted = true;
        device.IsActive = false;
        device.UpdatedAt = DateTime.UtcNow;
        await _db.SaveChangesAsync(cancellationToken);
        await _auditLogger.LogAsync("Delete", "NasDevice", device.Id.ToString(),
            oldValues: new { device.Name, device.IpAddress }, cancellationToken: cancellationToken);

        return Ok(ApiResponse<object>.Ok(new { }, "NAS device deleted."));
    }

    /// <summary>
    /// Hex-encoded SHA-256 of the shared secret.
    /// </summary>
    private static string Hash(string value) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)));

    /// <summary>
    /// HasSharedSecret is true whenever a digest has been stored, but the digest itself is never
    /// copied into the DTO. Hash always produces 64 hex characters, even for an empty string, so
    /// every device made through Create reports true.
    /// </summary>
    private static NasDeviceDto ToDto(NASDevice device) => new()
    {
        Id = device.Id,
        Name = device.Name,
        IpAddress = device.IpAddress,
        VendorType = device.VendorType,
        IsActive = device.IsActive,
        HasSharedSecret = !string.IsNullOrEmpty(device.SharedSecretHash),
        CreatedAt = device.CreatedAt
    };
}
