/*
 * Runs SMS one-time-code sign-in in two calls. The first issues and texts a code; the second
 * checks the typed code and, on a match, opens a Wi-Fi session. Codes are kept only as SHA-256 hex
 * hashes. Issuing a new code marks every earlier Pending request for that number Expired. Expiry,
 * attempt limit, provider name and session length come from settings, each with a built-in
 * default.
 */
using System.Security.Cryptography;
using System.Text;
using AirportWifi.Application.DTOs.Otp;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Entities;
using AirportWifi.Domain.Enums;
using AirportWifi.Domain.Interfaces;
using AirportWifi.Shared.Exceptions;
using Microsoft.Extensions.Logging;

namespace AirportWifi.Application.Services;

public class OtpService : IOtpService
{
    private readonly IRepository<OTPRequest> _otpRepository;
    private readonly IRepository<SMSLog> _smsLogRepository;
    private readonly IRepository<WifiSession> _sessionRepository;
    private readonly IRepository<AuthenticationLog> _authLogRepository;
    private readonly ISettingsProvider _settingsProvider;
    private readonly ISmsProvider _smsProvider;
    private readonly ILogger<OtpService> _logger;

    public OtpService(
        IRepository<OTPRequest> otpRepository,
        IRepository<SMSLog> smsLogRepository,
        IRepository<WifiSession> sessionRepository,
        IRepository<AuthenticationLog> authLogRepository,
        ISettingsProvider settingsProvider,
        ISmsProvider smsProvider,
        ILogger<OtpService> logger)
    {
        _otpRepository = otpRepository;
        _smsLogRepository = smsLogRepository;
        _sessionRepository = sessionRepository;
        _authLogRepository = authLogRepository;
        _settingsProvider = settingsProvider;
        _smsProvider = smsProvider;
        _logger = logger;
    }

    /// <summary>
    /// Issues a fresh code. The request and its SMS log are saved even when sending fails, and the
    /// failure then surfaces as an exception.
    /// </summary>
    public async Task RequestOtpAsync(RequestOtpDto request, string? ipAddress, CancellationToken cancellationToken = default)
    {
        var mobileNumber = request.MobileNumber;

        // DB-driven configuration:
        var expiryMinutes = await _settingsProvider.GetIntAsync("Otp.ExpiryMinutes", 5, cancellationToken);
        // The limit is copied onto the request, so a later settings change leaves codes already
        // issued unchanged.
        var maxAttempts = await _settingsProvider.GetIntAsync("Otp.MaxAttempts", 5, cancellationToken);
        // The provider name is used only in the SMS log, and a built-in default applies when the
        // setting is absent.
        var providerName = await _settingsProvider.GetValueAsync("Sms.ProviderName", cancellationToken) ?? "MSG91";

        // Invalidate any previously active OTP for this number:
        var existingActive = await _otpRepository.ListAsync(
            o => o.MobileNumber == mobileNumber && o.Status == OtpStatus.Pending,
            cancellationToken);

        // Older pending codes are expired so that only the newest one can be verified. These
        // updates are committed by the single save below.
        foreach (var previous in existingActive)
        {
            previous.Status = OtpStatus.Expired;
            _otpRepository.Update(previous);
        }

        var code = GenerateNumericCode();

        // Only the hash is stored; the plain code exists just long enough to be texted.
        var otpRequest = new OTPRequest
        {
            MobileNumber = mobileNumber,
            OtpCodeHash = Hash(code),
            Status = OtpStatus.Pending,
            MaxAttempts = maxAttempts,
            ExpiresAt = DateTime.UtcNow.AddMinutes(expiryMinutes),
            IpAddress = ipAddress
        };

        await _otpRepository.AddAsync(otpRequest, cancellationToken);

        var message = $"Your AirportWifi verification code is {code}. It expires in {expiryMinutes} minutes.";
        var sendResult = await _smsProvider.SendAsync(mobileNumber, message, cancellationToken);

        // The logged message repeats the sent text with the code replaced by asterisks.
        await _smsLogRepository.AddAsync(new SMSLog
        {
            MobileNumber = mobileNumber,
            Message = $"Your AirportWifi verification code is ******. It expires in {expiryMinutes} minutes.",
            Provider = providerName,
            Result = sendResult.Success ? LogResult.Success : LogResult.Failure,
            ProviderMessageId = sendResult.ProviderMessageId,
            ErrorDetails = sendResult.ErrorDetails
        }, cancellationToken);

        // This one save commits the expired codes, the new request and the SMS log before the send
        // result is acted on. As a result, a failed send still leaves a pending code and a Failure
        // log entry.
        await _otpRepository.SaveChangesAsync(cancellationToken);

        if (!sendResult.Success)
        {
            _logger.LogWarning("SMS send failed for {MobileNumber}: {Error}", mobileNumber, sendResult.ErrorDetails);
            // The caller gets a generic message; the provider's error details go only to the log.
            throw new InvalidOperationException("The verification code could not be sent. Please try again.");
        }
    }

    /// <summary>
    /// Checks the typed code in a fixed order: no pending code, expired, limit already reached,
    /// then wrong code. Each failure writes a failure log and throws an authentication error. Only
    /// a match opens a session.
    /// </summary>
    public async Task<OtpVerifiedResponseDto> VerifyOtpAsync(VerifyOtpDto request, string? ipAddress, CancellationToken cancellationToken = default)
    {
        var mobileNumber = request.MobileNumber;

        var pendingOtps = await _otpRepository.ListAsync(
            o => o.MobileNumber == mobileNumber && o.Status == OtpStatus.Pending,
            cancellationToken);

        // When several pending records exist, only the most recently created one is checked.
        var otpRequest = pendingOtps.OrderByDescending(o => o.CreatedAt).FirstOrDefault();

        if (otpRequest is null)
        {
            await LogAttemptAsync(mobileNumber, ipAddress, "No pending code for this number.", cancellationToken);
            throw new AuthenticationFailedException("No pending verification code for this number. Request a new one.");
        }

        // The status change is saved before throwing, so later calls no longer find this code as
        // pending.
        if (otpRequest.ExpiresAt < DateTime.UtcNow)
        {
            otpRequest.Status = OtpStatus.Expired;
            _otpRepository.Update(otpRequest);
            await _otpRepository.SaveChangesAsync(cancellationToken);

            await LogAttemptAsync(mobileNumber, ipAddress, "Code expired.", cancellationToken);
            throw new AuthenticationFailedException("This code has expired. Request a new one.");
        }

        // This check guards a pending record that is already at its limit, so even a correct code
        // is refused there.
        if (otpRequest.AttemptCount >= otpRequest.MaxAttempts)
        {
            otpRequest.Status = OtpStatus.Failed;
            _otpRepository.Update(otpRequest);
            await _otpRepository.SaveChangesAsync(cancellationToken);

            await LogAttemptAsync(mobileNumber, ipAddress, "Too many attempts.", cancellationToken);
            throw new AuthenticationFailedException("Too many incorrect attempts. Request a new code.");
        }

        if (Hash(request.Code) != otpRequest.OtpCodeHash)
        {
            // Example with MaxAttempts 5: a count of 2 becomes 3 and the message says 2 attempts
            // remain. A count of 4 becomes 5, the record turns Failed, and the too-many text is
            // shown instead.
            otpRequest.AttemptCount++;

            if (otpRequest.AttemptCount >= otpRequest.MaxAttempts)
            {
                otpRequest.Status = OtpStatus.Failed;
            }

            // The count is saved before throwing, so wrong guesses count even though the call
            // fails.
            _otpRepository.Update(otpRequest);
            await _otpRepository.SaveChangesAsync(cancellationToken);

            var remaining = otpRequest.MaxAttempts - otpRequest.AttemptCount;
            await LogAttemptAsync(mobileNumber, ipAddress, "Incorrect code.", cancellationToken);

            throw new AuthenticationFailedException(
                remaining > 0 ? $"Incorrect code. {remaining} attempt(s) remaining." : "Too many incorrect attempts. Request a new code.");
        }

        // The record is marked verified here but saved only at the end, together with the session
        // link and the success log.
        otpRequest.Status = OtpStatus.Verified;
        otpRequest.VerifiedAt = DateTime.UtcNow;
        _otpRepository.Update(otpRequest);

        var sessionMinutes = await _settingsProvider.GetIntAsync("Session.MaxDurationMinutes", 240, cancellationToken);

        // Uses the device MAC stored on the request when present; otherwise it uses the same
        // 17-character web- placeholder as the other sign-in paths.
        var session = new WifiSession
        {
            AuthMethod = AuthMethod.SmsOtp,
            DeviceMacAddress = otpRequest.DeviceMacAddress ?? $"web-{Guid.NewGuid():N}"[..17],
            IpAddress = ipAddress,
            Status = SessionStatus.Active,
            StartedAt = DateTime.UtcNow,
            LastActivityAt = DateTime.UtcNow,
            ExpiresAt = DateTime.UtcNow.AddMinutes(sessionMinutes)
        };

        // The session is saved on its own so its Id can be written back onto the code request.
        await _sessionRepository.AddAsync(session, cancellationToken);
        await _sessionRepository.SaveChangesAsync(cancellationToken);

        otpRequest.WifiSessionId = session.Id;
        _otpRepository.Update(otpRequest);

        await _authLogRepository.AddAsync(new AuthenticationLog
        {
            Method = AuthMethod.SmsOtp,
            Result = LogResult.Success,
            Identifier = mobileNumber,
            IpAddress = ipAddress
        }, cancellationToken);

        await _otpRepository.SaveChangesAsync(cancellationToken);

        return new OtpVerifiedResponseDto
        {
            SessionId = session.Id,
            ExpiresAt = session.ExpiresAt
        };
    }

    /// <summary>
    /// Adds and immediately saves a failed SmsOtp log entry. Every caller throws right afterwards,
    /// so this save is what keeps the record.
    /// </summary>
    private async Task LogAttemptAsync(string mobileNumber, string? ipAddress, string failureReason, CancellationToken cancellationToken)
    {
        await _authLogRepository.AddAsync(new AuthenticationLog
        {
            Method = AuthMethod.SmsOtp,
            Result = LogResult.Failure,
            Identifier = mobileNumber,
            IpAddress = ipAddress,
            FailureReason = failureReason
        }, cancellationToken);

        await _authLogRepository.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// GetInt32's upper bound is exclusive, so values run from 0 to 999999 and always fit six
    /// digits.
    /// </summary>
    private static string GenerateNumericCode()
    {
        // Cryptographically secure, zero-padded to 6 digits (e.g. "004217") — visually uniform for the passenger.
        return RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
    }

    /// <summary>
    /// SHA-256 of the UTF-8 bytes, as uppercase hex. The same function runs at issue and at verify,
    /// so equal codes give equal strings.
    /// </summary>
    private static string Hash(string value)
    {
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(value));
        return Convert.ToHexString(bytes);
    }
}
