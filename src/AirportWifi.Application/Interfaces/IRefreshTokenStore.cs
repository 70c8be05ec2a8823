/*
 * Persists refresh tokens per user. StoreAsync saves one with the issuing IP, and IsValidAsync
 * checks a user and token pair. RotateAsync swaps an old token for a new one, and RevokeAsync
 * invalidates a token by its value alone.
 */
using System.Threading;
using System.Threading.Tasks;

namespace AirportWifi.Application.Interfaces
{
    public interface IRefreshTokenStore
    {
        Task StoreAsync(string userId, string refreshToken, string ipAddress, CancellationToken cancellationToken = default);
        Task<bool> IsValidAsync(string userId, string refreshToken, CancellationToken cancellationToken = default);
        Task RotateAsync(string userId, string oldRefreshToken, string newRefreshToken, string ipAddress, CancellationToken cancellationToken = default);
        Task RevokeAsync(string refreshToken, CancellationToken cancellationToken = default);
    }
}
