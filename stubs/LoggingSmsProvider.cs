// Stand-in for the SMS gateways named by the setting Sms.ProviderName (MSG91, Twilio, Textlocal),
// which can't be reached from here: each message, number and text, goes to the application log,
// where the person running the API reads the code, and the send answers success with a new id.
using AirportWifi.Application.Interfaces;
using Microsoft.Extensions.Logging;

namespace AirportWifi.Stubs;

public class LoggingSmsProvider : ISmsProvider
{
    private readonly ILogger<LoggingSmsProvider> _logger;

    public LoggingSmsProvider(ILogger<LoggingSmsProvider> logger)
    {
        _logger = logger;
    }

    public Task<SmsSendResult> SendAsync(string mobileNumber, string message, CancellationToken cancellationToken = default)
    {
        var messageId = Guid.NewGuid().ToString("N");
        _logger.LogInformation("SMS {MessageId} to {MobileNumber}: {Message}", messageId, mobileNumber, message);
        return Task.FromResult(new SmsSendResult { Success = true, ProviderMessageId = messageId });
    }
}
