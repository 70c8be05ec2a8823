/*
 * Contract for password login, token refresh, refresh-token revocation and user registration.
 * Login and refresh both return LoginResponseDto and receive the caller's IP address, while
 * revocation needs only the refresh token string.
 */
using System.Threading;
using System.Threading.Tasks;
using AirportWifi.Application.DTOs;
using AirportWifi.Application.DTOs.Auth;

namespace AirportWifi.Application.Interfaces
{
    public interface IAuthService
    {
        Task<LoginResponseDto> LoginAsync(LoginRequestDto request, string ipAddress, CancellationToken cancellationToken = default);
        Task<LoginResponseDto> RefreshTokenAsync(RefreshTokenRequestDto request, string ipAddress, CancellationToken cancellationToken = default);
        Task RevokeRefreshTokenAsync(string refreshToken, CancellationToken cancellationToken = default);
        Task<UserDto> RegisterAsync(RegisterUserDto request, CancellationToken cancellationToken = default);
    }
}
