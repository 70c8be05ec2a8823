using AirportWifi.Application.Interfaces;
using AirportWifi.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.Infrastructure.Services;

/// <summary>
/// Reads the Setting table at each call, so a value changed through the settings API is used at
/// once.
/// </summary>
public class SettingsProvider : ISettingsProvider
{
    private readonly AirportWifiDbContext _db;

    public SettingsProvider(AirportWifiDbContext db)
    {
        _db = db;
    }

    public async Task<string?> GetValueAsync(string key, CancellationToken cancellationToken = default) =>
        await _db.Settings.Where(s => s.Key == key).Select(s => s.Value).FirstOrDefaultAsync(cancellationToken);

    public async Task<int> GetIntAsync(string key, int fallback, CancellationToken cancellationToken = default) =>
        int.TryParse(await GetValueAsync(key, cancellationToken), out var value) ? value : fallback;
}
