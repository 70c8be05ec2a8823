/*
 * Reads configuration values by key. GetValueAsync may return null, and GetIntAsync takes a
 * fallback integer as well as the key.
 */
using System.Threading;
using System.Threading.Tasks;

namespace AirportWifi.Application.Interfaces
{
    public interface ISettingsProvider
    {
        Task<string?> GetValueAsync(string key, CancellationToken cancellationToken = default);
        Task<int> GetIntAsync(string key, int fallback, CancellationToken cancellationToken = default);
    }
}
