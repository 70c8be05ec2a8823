/*
 * Passport holder data, optionally linked to a Wi-Fi session, with the scanned image path, raw OCR
 * text and a verified flag.
 */
using AirportWifi.Domain.Common;

namespace AirportWifi.Domain.Entities;

public class PassportDetails : BaseEntity
{
    public int? WifiSessionId { get; set; }
    public WifiSession? WifiSession { get; set; }

    /// <summary>
    /// PassportNumber and FullName are the required fields, and every other field may be null.
    /// </summary>
    public string PassportNumber { get; set; } = null!;
    public string FullName { get; set; } = null!;
    public string? Nationality { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public string? Gender { get; set; }

    public string? ScannedImagePath { get; set; }
    public string? OcrRawText { get; set; }
    public bool IsVerified { get; set; }
}
