/*
 * Contract for a two-step one-time-password flow. RequestOtpAsync starts it and VerifyOtpAsync
 * later checks the submission, returning OtpVerifiedResponseDto. Both receive the caller's IP
 * address.
 */
using System.Threading;
using System.Threading.Tasks;
using AirportWifi.Application.DTOs.Otp;

namespace AirportWifi.Application.Interfaces
{
    public interface IOtpService
    {
        Task RequestOtpAsync(RequestOtpDto request, string ipAddress, CancellationToken cancellationToken = default);
        Task<OtpVerifiedResponseDto> VerifyOtpAsync(VerifyOtpDto request, string ipAddress, CancellationToken cancellationToken = default);
    }
}
