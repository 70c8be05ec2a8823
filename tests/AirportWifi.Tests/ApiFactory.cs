/*
 * Test host for the whole API. Each factory gets its own temporary SQLite file, the seed admin's
 * password, and an SMS provider that records messages in SentSms instead of sending them. Helpers
 * sign a client in, register staff of a given role and parse JSON bodies. Disposal releases and
 * deletes the database file.
 */
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AirportWifi.Application.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace AirportWifi.Tests;

/// <summary>
/// The real program on a temporary SQLite file, with an SMS provider that keeps the last message
/// sent to each number.
/// </summary>
public class ApiFactory : WebApplicationFactory<Program>
{
    public const string AdminPassword = "Admin#Test1";

    /// <summary>
    /// A fresh file name per factory keeps each test class's data apart.
    /// </summary>
    private readonly string _dbPath = Path.Combine(Path.GetTempPath(), $"airportwifi-{Guid.NewGuid():N}.db");

    public ConcurrentDictionary<string, string> SentSms { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={_dbPath}");
        builder.UseSetting("SeedAdmin:Password", AdminPassword);
        // Registered as a singleton so every request writes into the same dictionary the tests
        // read.
        builder.ConfigureTestServices(services => services.AddSingleton<ISmsProvider>(new RecordingSmsProvider(SentSms)));
    }

    public async Task<HttpClient> SignedInAsync(string userName = "superadmin", string password = AdminPassword)
    {
        var client = CreateClient();
        var login = await Json(await client.PostAsJsonAsync("/api/auth/login", new { userName, password }));
        // The token sits under data.accessToken in the response envelope; a refused sign-in makes
        // this lookup throw.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)login["data"]!["accessToken"]!);
        return client;
    }

    /// <summary>
    /// Registers a new user with the role through the API and signs in as that user.
    /// </summary>
    public async Task<HttpClient> StaffAsync(string role)
    {
        var admin = await SignedInAsync();
        // Lower-cased role plus a hex Guid, cut to 20 characters: HelpDesk gives helpdesk followed
        // by 12 hex digits.
        var userName = $"{role.ToLowerInvariant()}{Guid.NewGuid():N}"[..20];
        await admin.PostAsJsonAsync("/api/auth/register",
            new { userName, email = $"{userName}@airport.test", fullName = $"{role} Person", password = "Staff#123", role });
        return await SignedInAsync(userName, "Staff#123");
    }

    public static async Task<JsonNode> Json(HttpResponseMessage response) =>
        JsonNode.Parse(await response.Content.ReadAsStringAsync())!;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Pooled connections keep the file open, so the pools are cleared before the delete.
        SqliteConnection.ClearAllPools();
        File.Delete(_dbPath);
    }

    private class RecordingSmsProvider : ISmsProvider
    {
        private readonly ConcurrentDictionary<string, string> _sent;

        public RecordingSmsProvider(ConcurrentDictionary<string, string> sent) => _sent = sent;

        public Task<SmsSendResult> SendAsync(string mobileNumber, string message, CancellationToken cancellationToken = default)
        {
            // A later message to the same number replaces the earlier one.
            _sent[mobileNumber] = message;
            return Task.FromResult(new SmsSendResult { Success = true, ProviderMessageId = Guid.NewGuid().ToString("N") });
        }
    }
}
