/*
 * Passenger and flight data taken from a boarding pass, optionally tied to a Wi-Fi session, with
 * the raw barcode text, a scan image path and a verified flag.
 */
using AirportWifi.Domain.Common;

namespace AirportWifi.Domain.Entities;

public class BoardingPassDetails : BaseEntity
{
    /// <summary>
    /// Nullable, so a record does not have to belong to a session.
    /// </summary>
    public int? WifiSessionId { get; set; }
    public WifiSession? WifiSession { get; set; }

    public string PassengerName { get; set; } = null!;
    public string? FlightNumber { get; set; }
    public string? AirlineCode { get; set; }
    public string? DepartureAirport { get; set; }
    public string? ArrivalAirport { get; set; }
    public DateTime? FlightDate { get; set; }
    public string? SeatNumber { get; set; }

    public string? BarcodeRawData { get; set; }
    public string? ScannedImagePath { get; set; }
    public bool IsVerified { get; set; }
}
