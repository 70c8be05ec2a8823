/*
 * Contract for checking a submitted boarding pass from a given IP address and returning a session
 * id with its expiry time.
 */
using System.Threading;
using System.Threading.Tasks;
using AirportWifi.Application.DTOs.BoardingPass;

namespace AirportWifi.Application.Interfaces
{
    public interface IBoardingPassService
    {
        Task<BoardingPassVerifiedResponseDto> VerifyAsync(VerifyBoardingPassDto request, string ipAddress, CancellationToken cancellationToken = default);
    }
}
