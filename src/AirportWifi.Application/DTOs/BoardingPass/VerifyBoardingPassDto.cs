/*
 * Passenger details posted for boarding-pass verification; only PassengerName is non-nullable, and
 * a request may carry just a name and a flight number.
 */
namespace AirportWifi.Application.DTOs.BoardingPass;

public class VerifyBoardingPassDto
{
    public string PassengerName { get; set; } = null!;
    public string? FlightNumber { get; set; }
    public string? AirlineCode { get; set; }
    public string? DepartureAirport { get; set; }
    public string? ArrivalAirport { get; set; }
    public DateTime? FlightDate { get; set; }
    public string? SeatNumber { get; set; }
    public string? BarcodeRawData { get; set; }
}
