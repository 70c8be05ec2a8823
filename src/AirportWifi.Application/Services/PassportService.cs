/*
 * Signs a passenger on to Wi-Fi from passport details and refuses a passport that already backs a
 * live session. The duplicate check runs first. If it passes, a session is opened and saved, the
 * passport data is stored against it as verified, and a success log is written. A refused attempt
 * writes and saves a failure log, then throws an error stating when the existing session expires.
 */
using AirportWifi.Application.DTOs.Passport;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Entities;
using AirportWifi.Domain.Enums;
using AirportWifi.Domain.Interfaces;
using AirportWifi.Shared.Exceptions;

namespace AirportWifi.Application.Services;

public class PassportService : IPassportService
{
    private readonly IRepository<PassportDetails> _passportRepository;
    private readonly IRepository<WifiSession> _sessionRepository;
    private readonly IRepository<AuthenticationLog> _authLogRepository;
    private readonly ISettingsProvider _settingsProvider;

    public PassportService(
        IRepository<PassportDetails> passportRepository,
        IRepository<WifiSession> sessionRepository,
        IRepository<AuthenticationLog> authLogRepository,
        ISettingsProvider settingsProvider)
    {
        _passportRepository = passportRepository;
        _sessionRepository = sessionRepository;
        _authLogRepository = authLogRepository;
        _settingsProvider = settingsProvider;
    }

    public async Task<PassportVerifiedResponseDto> VerifyAsync(VerifyPassportDto request, string? ipAddress, CancellationToken cancellationToken = default)
    {
        // This runs before anything is written, so a refused duplicate leaves no new session or
        // passport record behind.
        await EnsureNotDuplicateAsync(request.PassportNumber, ipAddress, cancellationToken);

        var sessionMinutes = await _settingsProvider.GetIntAsync("Session.MaxDurationMinutes", 240, cancellationToken);

        // The device address uses the same 17-character web- placeholder as the other sign-in
        // paths.
        var session = new WifiSession
        {
            AuthMethod = AuthMethod.Passport,
            DeviceMacAddress = $"web-{Guid.NewGuid():N}"[..17],
            IpAddress = ipAddress,
            Status = SessionStatus.Active,
            StartedAt = DateTime.UtcNow,
            LastActivityAt = DateTime.UtcNow,
            ExpiresAt = DateTime.UtcNow.AddMinutes(sessionMinutes)
        };

        // The session is saved first so its Id can link the passport record.
        await _sessionRepository.AddAsync(session, cancellationToken);
        await _sessionRepository.SaveChangesAsync(cancellationToken);

        // The stored number is trimmed but keeps its case; the duplicate check upper-cases both
        // sides, so case differences still match.
        var passport = new PassportDetails
        {
            WifiSessionId = session.Id,
            PassportNumber = request.PassportNumber.Trim(),
            FullName = request.FullName,
            Nationality = request.Nationality,
            DateOfBirth = request.DateOfBirth,
            ExpiryDate = request.ExpiryDate,
            Gender = request.Gender,
            OcrRawText = request.OcrRawText,
            IsVerified = true
        };

        await _passportRepository.AddAsync(passport, cancellationToken);

        await _authLogRepository.AddAsync(new AuthenticationLog
        {
            Method = AuthMethod.Passport,
            Result = LogResult.Success,
            Identifier = request.PassportNumber,
            IpAddress = ipAddress
        }, cancellationToken);

        // The final save covers the passport and the success log entry.
        await _passportRepository.SaveChangesAsync(cancellationToken);

        return new PassportVerifiedResponseDto
        {
            SessionId = session.Id,
            ExpiresAt = session.ExpiresAt
        };
    }

    /// <summary>
    /// Returns without effect unless the same number, ignoring case and outer spaces, belongs to a
    /// session that is Active and not yet expired. In that case it logs the refusal and throws.
    /// </summary>
    private async Task EnsureNotDuplicateAsync(string passportNumber, string? ipAddress, CancellationToken cancellationToken)
    {
        var normalized = passportNumber.Trim().ToUpperInvariant();

        // Stored numbers were trimmed on insert, so upper-casing the column is enough to match the
        // normalized input.
        var duplicateCandidates = await _passportRepository.ListAsync(
            p => p.PassportNumber.ToUpper() == normalized,
            cancellationToken);

        // Early exit when no earlier record has this number.
        if (duplicateCandidates.Count == 0)
            return;

        var sessionIds = duplicateCandidates
            .Where(p => p.WifiSessionId.HasValue)
            .Select(p => p.WifiSessionId!.Value)
            .ToHashSet();

        // Early exit when none of the earlier records is linked to a session.
        if (sessionIds.Count == 0)
            return;

        var relatedSessions = await _sessionRepository.ListAsync(s => sessionIds.Contains(s.Id), cancellationToken);

        // Example: two earlier records whose sessions are Active and expire later today at 10:00
        // and 12:00. The 12:00 session is picked, and its time appears in the message.
        var activeSession = relatedSessions
            .Where(s => s.Status == SessionStatus.Active && s.ExpiresAt > DateTime.UtcNow)
            .OrderByDescending(s => s.ExpiresAt)
            .FirstOrDefault();

        if (activeSession is null)
            return;

        await _authLogRepository.AddAsync(new AuthenticationLog
        {
            Method = AuthMethod.Passport,
            Result = LogResult.Failure,
            Identifier = passportNumber,
            IpAddress = ipAddress,
            FailureReason = "Duplicate passport — an active Wi-Fi session already exists for this document."
        }, cancellationToken);

        await _authLogRepository.SaveChangesAsync(cancellationToken);

        // The expiry is shown as hours and minutes in UTC, for example 12:00.
        throw new AuthenticationFailedException(
            $"This passport already has an active Wi-Fi session (expires {activeSession.ExpiresAt:HH:mm} UTC). " +
            "Please use your existing connection instead of scanning again.");
    }
}
