/*
 * Smoke tests over the running API: the health endpoint reports a reachable database, the test
 * ping answers ok, and a protected route called without a bearer token answers 401 instead of
 * redirecting.
 */
using System.Net;

namespace AirportWifi.Tests;

public class PlatformTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _factory;

    public PlatformTests(ApiFactory factory) => _factory = factory;

    [Fact]
    public async Task Health_reports_the_database()
    {
        var health = await ApiFactory.Json(await _factory.CreateClient().GetAsync("/api/health"));

        Assert.Equal("healthy", (string)health["data"]!["status"]!);
        Assert.True((bool)health["data"]!["database"]!);
    }

    [Fact]
    public async Task Test_ping_answers_ok()
    {
        Assert.Equal("ok", await _factory.CreateClient().GetStringAsync("/api/TestAPI"));
    }

    [Fact]
    public async Task A_protected_route_without_a_token_is_401()
    {
        Assert.Equal(HttpStatusCode.Unauthorized, (await _factory.CreateClient().GetAsync("/api/roles")).StatusCode);
    }
}
