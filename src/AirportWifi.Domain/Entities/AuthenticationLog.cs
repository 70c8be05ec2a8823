/*
 * Audit row for one sign-in attempt, recording the method used, whether it succeeded or failed and
 * why, and the client's device, address and user agent.
 */
using AirportWifi.Domain.Common;
using AirportWifi.Domain.Enums;

namespace AirportWifi.Domain.Entities;

public class AuthenticationLog : BaseEntity
{
    public string? UserId { get; set; }
    public AuthMethod Method { get; set; }
    public LogResult Result { get; set; }
    public string? Identifier { get; set; }
    public string? DeviceMacAddress { get; set; }
    public string? IpAddress { get; set; }
    public string? UserAgent { get; set; }
    public string? FailureReason { get; set; }
}
