/*
 * Signs a passenger on to Wi-Fi from boarding pass details without any duplicate or expiry check.
 * It opens an active session, stores the pass data against that session marked verified, and
 * records a successful authentication log. The session goes in its own save first so that its Id
 * can link the pass record. The pass and the log entry are written afterwards in a second save.
 */
using AirportWifi.Application.DTOs.BoardingPass;
using AirportWifi.Application.Interfaces;
using AirportWifi.Domain.Entities;
using AirportWifi.Domain.Enums;
using AirportWifi.Domain.Interfaces;

namespace AirportWifi.Application.Services;

public class BoardingPassService : IBoardingPassService
{
    private readonly IRepository<BoardingPassDetails> _boardingPassRepository;
    private readonly IRepository<WifiSession> _sessionRepository;
    private readonly IRepository<AuthenticationLog> _authLogRepository;
    private readonly ISettingsProvider _settingsProvider;

    public BoardingPassService(
        IRepository<BoardingPassDetails> boardingPassRepository,
        IRepository<WifiSession> sessionRepository,
        IRepository<AuthenticationLog> authLogRepository,
        ISettingsProvider settingsProvider)
    {
        _boardingPassRepository = boardingPassRepository;
        _sessionRepository = sessionRepository;
        _authLogRepository = authLogRepository;
        _settingsProvider = settingsProvider;
    }

    public async Task<BoardingPassVerifiedResponseDto> VerifyAsync(VerifyBoardingPassDto request, string? ipAddress, CancellationToken cancellationToken = default)
    {
        // The session length in minutes comes from settings and falls back to 240 when the setting
        // is unset.
        var sessionMinutes = await _settingsProvider.GetIntAsync("Session.MaxDurationMinutes", 240, cancellationToken);

        // The device address is a placeholder: "web-" plus the first 13 hex digits of a new GUID,
        // cut to 17 characters. That is the length of a colon-written MAC such as
        // 00:11:22:33:44:55.
        var session = new WifiSession
        {
            AuthMethod = AuthMethod.BoardingPass,
            DeviceMacAddress = $"web-{Guid.NewGuid():N}"[..17],
            IpAddress = ipAddress,
            Status = SessionStatus.Active,
            StartedAt = DateTime.UtcNow,
            LastActivityAt = DateTime.UtcNow,
            ExpiresAt = DateTime.UtcNow.AddMinutes(sessionMinutes)
        };

        // This save runs before the pass is built, which gives the session the Id that
        // WifiSessionId needs below.
        await _sessionRepository.AddAsync(session, cancellationToken);
        await _sessionRepository.SaveChangesAsync(cancellationToken);

        var bp = new BoardingPassDetails
        {
            WifiSessionId = session.Id,
            PassengerName = request.PassengerName,
            FlightNumber = request.FlightNumber,
            AirlineCode = request.AirlineCode,
            DepartureAirport = request.DepartureAirport,
            ArrivalAirport = request.ArrivalAirport,
            FlightDate = request.FlightDate,
            SeatNumber = request.SeatNumber,
            BarcodeRawData = request.BarcodeRawData,
            IsVerified = true
        };

        await _boardingPassRepository.AddAsync(bp, cancellationToken);

        // For this method the flight number serves as the logged identifier.
        await _authLogRepository.AddAsync(new AuthenticationLog
        {
            Method = AuthMethod.BoardingPass,
            Result = LogResult.Success,
            Identifier = request.FlightNumber,
            IpAddress = ipAddress
        }, cancellationToken);

        // The final save covers the pass and the log entry added above; the session was already
        // persisted by the earlier save.
        await _boardingPassRepository.SaveChangesAsync(cancellationToken);

        return new BoardingPassVerifiedResponseDto
        {
            SessionId = session.Id,
            ExpiresAt = session.ExpiresAt
        };
    }
}
