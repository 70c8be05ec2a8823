/*
 * Passport data sent for sign-in. Only the number is non-nullable, and the service trims it; the
 * other fields, including raw OCR text, are stored as given.
 */
namespace AirportWifi.Application.DTOs.Passport;

public class VerifyPassportDto
{
    public string PassportNumber { get; set; }
    public string? FullName { get; set; }
    public string? Nationality { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public DateTime? ExpiryDate { get; set; }
    public string? Gender { get; set; }
    public string? OcrRawText { get; set; }
}
