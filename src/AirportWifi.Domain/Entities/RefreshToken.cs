/*
 * Refresh token for a user, with expiry, revocation and replacement fields and the IP it was
 * created from.
 */
using AirportWifi.Domain.Common;

namespace AirportWifi.Domain.Entities;

public class RefreshToken : BaseEntity
{
    public string UserId { get; set; } = null!;
    public string Token { get; set; } = null!;
    public DateTime ExpiresAt { get; set; }
    public DateTime? RevokedAt { get; set; }
    public string? ReplacedByToken { get; set; }
    public string? CreatedByIp { get; set; }

    /// <summary>
    /// Checked against the UTC clock; at exactly ExpiresAt the token already counts as inactive.
    /// </summary>
    public bool IsActive => RevokedAt == null && DateTime.UtcNow < ExpiresAt;
}
