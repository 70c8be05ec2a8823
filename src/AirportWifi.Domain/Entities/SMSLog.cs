/*
 * Log row for one SMS sent through a provider, holding the number, message text, result, the
 * provider's message id, error details and optional cost.
 */
using AirportWifi.Domain.Common;
using AirportWifi.Domain.Enums;

namespace AirportWifi.Domain.Entities;

public class SMSLog : BaseEntity
{
    public string MobileNumber { get; set; } = null!;
    public string Message { get; set; } = null!;
    public string Provider { get; set; } = null!;
    public LogResult Result { get; set; }
    public string? ProviderMessageId { get; set; }
    public string? ErrorDetails { get; set; }
    public decimal? Cost { get; set; }
}
