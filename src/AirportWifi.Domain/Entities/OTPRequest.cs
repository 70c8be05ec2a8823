/*
 * One-time code request for a mobile number, with the code kept as a hash, an attempt count
 * checked against a limit, an expiry and verification time, a status, and optional device and
 * session links.
 */
using AirportWifi.Domain.Common;
using AirportWifi.Domain.Enums;

namespace AirportWifi.Domain.Entities;

public class OTPRequest : BaseEntity
{
    public string MobileNumber { get; set; } = null!;
    public string OtpCodeHash { get; set; } = null!;
    public int AttemptCount { get; set; }
    /// <summary>
    /// A new request starts Pending and allows five attempts unless set otherwise.
    /// </summary>
    public int MaxAttempts { get; set; } = 5;
    public DateTime ExpiresAt { get; set; }
    public DateTime? VerifiedAt { get; set; }
    public OtpStatus Status { get; set; } = OtpStatus.Pending;

    public string? DeviceMacAddress { get; set; }
    public string? IpAddress { get; set; }
    public int? WifiSessionId { get; set; }
    public WifiSession? WifiSession { get; set; }
}
