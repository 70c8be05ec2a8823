/*
 * Integration tests drive the traveller sign-in endpoints over HTTP through the shared ApiFactory,
 * covering SMS one-time codes, passport checks and boarding-pass checks. Codes are never read from
 * API responses; they are taken from the factory's SentSms record. Some tests set up edge cases
 * first, either through an admin client from SignedInAsync or by editing the database in a service
 * scope. All tests in the class share one factory, so each test uses its own mobile number to keep
 * its codes apart.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using AirportWifi.Infrastructure.Data;
using Microsoft.Extensions.DependencyInjection;

namespace AirportWifi.Tests;

public class TravellerTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _factory;
    private readonly HttpClient _client;

    public TravellerTests(ApiFactory factory)
    {
        _factory = factory;
        _client = factory.CreateClient();
    }

    /// <summary>
    /// Asks the API for a code, then takes the first run of six digits from the SMS text recorded
    /// in SentSms for that number.
    /// </summary>
    private async Task<string> RequestCodeAsync(string mobileNumber)
    {
        var response = await _client.PostAsJsonAsync("/api/otp/request", new { mobileNumber });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return Regex.Match(_factory.SentSms[mobileNumber], @"\d{6}").Value;
    }

    private Task<HttpResponseMessage> VerifyCodeAsync(string mobileNumber, string code) =>
        _client.PostAsJsonAsync("/api/otp/verify", new { mobileNumber, code });

    [Fact]
    public async Task Sms_code_gives_a_session_that_staff_see()
    {
        var code = await RequestCodeAsync("+441000000001");

        var verified = await ApiFactory.Json(await VerifyCodeAsync("+441000000001", code));

        var sessionId = (int)verified["data"]!["sessionId"]!;
        // The client from StaffAsync("HelpDesk") lists sessions. The new session must appear in
        // that list with the same id and authMethod "SmsOtp".
        var sessions = await ApiFactory.Json(await (await _factory.StaffAsync("HelpDesk")).GetAsync("/api/sessions"));
        Assert.Contains(sessions["data"]!.AsArray(), s => (int)s!["id"]! == sessionId && (string)s["authMethod"]! == "SmsOtp");
    }

    [Fact]
    public async Task Wrong_codes_count_down_to_the_attempt_limit_from_settings()
    {
        var admin = await _factory.SignedInAsync();
        await admin.GetAsync("/api/settings");
        // The attempt limit is lowered to 2 before the code is requested.
        await admin.PutAsJsonAsync("/api/settings/Otp.MaxAttempts", new { value = "2" });
        var code = await RequestCodeAsync("+441000000002");

        // The guess always differs from the real code. If the code is "000000", "000001" is sent;
        // otherwise "000000" is sent.
        var first = await VerifyCodeAsync("+441000000002", code == "000000" ? "000001" : "000000");
        var second = await VerifyCodeAsync("+441000000002", code == "000000" ? "000001" : "000000");
        var right = await VerifyCodeAsync("+441000000002", code);

        Assert.Equal(HttpStatusCode.Unauthorized, first.StatusCode);
        Assert.Contains("1 attempt(s) remaining", (string)(await ApiFactory.Json(first))["message"]!);
        Assert.Contains("Too many incorrect attempts", (string)(await ApiFactory.Json(second))["message"]!);
        // Once the limit is used up, even the correct code is refused.
        Assert.Equal(HttpStatusCode.Unauthorized, right.StatusCode);
    }

    [Fact]
    public async Task An_expired_code_is_refused()
    {
        var code = await RequestCodeAsync("+441000000003");
        using (var scope = _factory.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AirportWifiDbContext>();
            // The expiry is moved one minute into the past through a separate DbContext scope, so
            // the server finds the code expired. Single requires exactly one stored request for
            // this number.
            db.OtpRequests.Single(o => o.MobileNumber == "+441000000003").ExpiresAt = DateTime.UtcNow.AddMinutes(-1);
            await db.SaveChangesAsync();
        }

        var response = await VerifyCodeAsync("+441000000003", code);

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        Assert.Contains("expired", (string)(await ApiFactory.Json(response))["message"]!);
    }

    [Fact]
    public async Task A_newer_request_replaces_the_older_code()
    {
        var older = await RequestCodeAsync("+441000000004");
        var newer = await RequestCodeAsync("+441000000004");

        // Two requests can produce the same six digits by chance. When they do, the older code
        // equals the newer one, so the refusal is checked only when the two differ.
        if (older != newer)
        {
            Assert.Equal(HttpStatusCode.Unauthorized, (await VerifyCodeAsync("+441000000004", older)).StatusCode);
        }

        Assert.Equal(HttpStatusCode.OK, (await VerifyCodeAsync("+441000000004", newer)).StatusCode);
    }

    [Fact]
    public async Task Passport_gives_a_session_and_the_same_passport_again_is_refused()
    {
        var first = await _client.PostAsJsonAsync("/api/passport/verify", new { passportNumber = "P1234567", fullName = "Jane Roe" });
        // This number differs only in case and a trailing space and has no fullName. The test
        // still expects it to be refused as an existing session, not treated as a new passport.
        var again = await _client.PostAsJsonAsync("/api/passport/verify", new { passportNumber = "p1234567 " });

        Assert.True((int)(await ApiFactory.Json(first))["data"]!["sessionId"]! > 0);
        Assert.Equal(HttpStatusCode.Unauthorized, again.StatusCode);
        Assert.Contains("already has an active Wi-Fi session", (string)(await ApiFactory.Json(again))["message"]!);
    }

    [Fact]
    public async Task Boarding_pass_gives_a_session_and_a_missing_name_is_400()
    {
        var verified = await _client.PostAsJsonAsync("/api/boarding-pass/verify", new { passengerName = "JANE ROE", flightNumber = "BA123" });
        // passengerName is left out, which must give 400 rather than 401.
        var missing = await _client.PostAsJsonAsync("/api/boarding-pass/verify", new { flightNumber = "BA123" });

        Assert.True((int)(await ApiFactory.Json(verified))["data"]!["sessionId"]! > 0);
        Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
    }
}
