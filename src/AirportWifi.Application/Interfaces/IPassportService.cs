/*
 * Contract for checking submitted passport details from a given IP address and returning
 * PassportVerifiedResponseDto.
 */
using System.Threading;
using System.Threading.Tasks;
using AirportWifi.Application.DTOs.Passport;

namespace AirportWifi.Application.Interfaces
{
    public interface IPassportService
    {
        Task<PassportVerifiedResponseDto> VerifyAsync(VerifyPassportDto request, string ipAddress, CancellationToken cancellationToken = default);
    }
}
