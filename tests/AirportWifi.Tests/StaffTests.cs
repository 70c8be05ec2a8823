/*
 * End-to-end tests for the staff side of the API, each driving real HTTP requests through
 * ApiFactory and, where needed, reading the database directly. All tests in the class share one
 * factory and so one database. That is why assertions look for a matching row or use at-least
 * counts instead of exact totals. They cover token refresh and revocation, sign-in logging,
 * registration, the role ladder, lounges, access points, NAS devices, sessions, settings, roles,
 * the audit, SMS and RADIUS logs, and reports.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using AirportWifi.Domain.Entities;
using AirportWifi.Domain.Enums;
using AirportWifi.Infrastructure.Data;
using Microsoft.Extensions.DependencyInjection;

namespace AirportWifi.Tests;

public class StaffTests : IClassFixture<ApiFactory>
{
    private readonly ApiFactory _factory;

    public StaffTests(ApiFactory factory) => _factory = factory;

    /// <summary>
    /// Unwraps the data member of the response envelope.
    /// </summary>
    private static async Task<JsonNode> DataAsync(Task<HttpResponseMessage> request) =>
        (await ApiFactory.Json(await request))["data"]!;

    /// <summary>
    /// Creates a lounge in terminal T1 and returns its id; the manager is optional.
    /// </summary>
    private async Task<int> CreateLoungeAsync(HttpClient admin, string name, string? managerUserId = null) =>
        (int)(await DataAsync(admin.PostAsJsonAsync("/api/lounges", new { name, terminal = "T1", managerUserId })))["id"]!;

    /// <summary>
    /// Verifies a boarding pass with no signed-in client and returns the new session's id, giving
    /// tests an active session to work on.
    /// </summary>
    private async Task<int> BoardingPassSessionAsync() =>
        (int)(await DataAsync(_factory.CreateClient().PostAsJsonAsync("/api/boarding-pass/verify", new { passengerName = "A B", flightNumber = "XY1" })))["sessionId"]!;

    [Fact]
    public async Task Sign_in_refresh_rotates_the_pair_and_a_used_or_revoked_refresh_token_is_refused()
    {
        var client = _factory.CreateClient();
        var login = await DataAsync(client.PostAsJsonAsync("/api/auth/login", new { userName = "superadmin", password = ApiFactory.AdminPassword }));
        var accessToken = (string)login["accessToken"]!;
        var refreshToken = (string)login["refreshToken"]!;

        // Order matters: the first refresh rotates the pair, so repeating the same request with
        // the old refresh token must fail, and the refreshed token is then revoked before one more
        // refresh attempt.
        var refreshed = await DataAsync(client.PostAsJsonAsync("/api/auth/refresh-token", new { accessToken, refreshToken }));
        var reused = await client.PostAsJsonAsync("/api/auth/refresh-token", new { accessToken, refreshToken });
        client.DefaultRequestHeaders.Authorization = new("Bearer", (string)refreshed["accessToken"]!);
        // The revoke endpoint gets the refresh token as a bare JSON string body, sent with the new
        // access token as bearer.
        var revoke = await client.PostAsJsonAsync("/api/auth/revoke-token", (string)refreshed["refreshToken"]!);
        // The original access token is accepted here because lifetime is ignored during refresh,
        // so the revoked refresh token alone causes the 401.
        var revoked = await client.PostAsJsonAsync("/api/auth/refresh-token", new { accessToken, refreshToken = (string)refreshed["refreshToken"]! });

        Assert.NotEqual(refreshToken, (string)refreshed["refreshToken"]!);
        Assert.Equal(HttpStatusCode.Unauthorized, reused.StatusCode);
        Assert.Equal(HttpStatusCode.OK, revoke.StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, revoked.StatusCode);
    }

    [Fact]
    public async Task A_wrong_password_is_401_and_every_attempt_is_in_the_authentication_log()
    {
        var wrong = await _factory.CreateClient().PostAsJsonAsync("/api/auth/login", new { userName = "superadmin", password = "Wrong#123" });

        // StaffAsync signs in twice, adding successful AdminCredential rows, so the success
        // assertion needs no sign-in of its own.
        var logs = await DataAsync((await _factory.StaffAsync("HelpDesk")).GetAsync("/api/authentication-logs"));

        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        // The log keeps the exact reason even though the client only saw the generic message.
        Assert.Contains(logs.AsArray(), l => (string)l!["result"]! == "Failure" && (string?)l["failureReason"] == "Wrong password.");
        Assert.Contains(logs.AsArray(), l => (string)l!["method"]! == "AdminCredential" && (string)l["result"]! == "Success");
    }

    [Fact]
    public async Task Register_makes_a_user_with_one_role_and_refuses_bad_input_with_400()
    {
        var admin = await _factory.SignedInAsync();
        var user = new { userName = "newstaff", email = "n@airport.test", fullName = "New Staff", password = "Staff#123", role = "LoungeManager" };

        var registered = await DataAsync(admin.PostAsJsonAsync("/api/auth/register", user));
        // The same body again fails on the taken user name; the next two change the user name so
        // only the role or the password is at fault.
        var taken = await admin.PostAsJsonAsync("/api/auth/register", user);
        var unknownRole = await admin.PostAsJsonAsync("/api/auth/register", user with { userName = "other", role = "Pilot" });
        var weak = await admin.PostAsJsonAsync("/api/auth/register", user with { userName = "other", password = "weak" });

        Assert.Equal("LoungeManager", (string)registered["roles"]![0]!);
        Assert.NotNull((await _factory.SignedInAsync("newstaff", "Staff#123")).DefaultRequestHeaders.Authorization!.Parameter);
        Assert.All(new[] { taken, unknownRole, weak }, r => Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode));
        // The message is Identity's duplicate user name description, passed through in the 400
        // envelope.
        Assert.Contains("already taken", (string)(await ApiFactory.Json(taken))["message"]!);
    }

    [Fact]
    public async Task The_role_ladder_admits_each_role_and_those_above_it()
    {
        var helpDesk = await _factory.StaffAsync("HelpDesk");
        var manager = await _factory.StaffAsync("LoungeManager");
        var airportAdmin = await _factory.StaffAsync("AirportAdmin");

        // No token gives 401, while a signed-in user below the policy's rung gives 403.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _factory.CreateClient().GetAsync("/api/lounges")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await helpDesk.GetAsync("/api/lounges")).StatusCode);
        // HelpDesk may list lounges but not create them; creating needs AirportAdmin or above, and
        // settings stay closed to a LoungeManager.
        Assert.Equal(HttpStatusCode.Forbidden, (await helpDesk.PostAsJsonAsync("/api/lounges", new { name = "X", terminal = "T1" })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.PostAsJsonAsync("/api/lounges", new { name = "X", terminal = "T1" })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await manager.GetAsync("/api/settings")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await airportAdmin.PostAsJsonAsync("/api/lounges", new { name = "X", terminal = "T1" })).StatusCode);
    }

    [Fact]
    public async Task Lounges_list_access_points_and_manager_and_delete_takes_the_access_points_down()
    {
        var admin = await _factory.SignedInAsync();
        var manager = await DataAsync(admin.PostAsJsonAsync("/api/auth/register",
            new { userName = "loungeboss", email = "l@airport.test", fullName = "Lou Boss", password = "Staff#123", role = "LoungeManager" }));
        var loungeId = await CreateLoungeAsync(admin, "Gold", (string)manager["id"]!);
        await admin.PostAsJsonAsync("/api/access-points", new { name = "AP-G", macAddress = "AA:00", ipAddress = "10.0.0.1", loungeId });
        // A manager id with no matching user is refused with 400.
        var unknownManager = await admin.PostAsJsonAsync("/api/lounges", new { name = "Y", terminal = "T1", managerUserId = "nobody" });

        var listed = (await DataAsync(admin.GetAsync("/api/lounges"))).AsArray().Single(l => (int)l!["id"]! == loungeId)!;
        await admin.DeleteAsync($"/api/lounges/{loungeId}");
        var afterDelete = await DataAsync(admin.GetAsync("/api/lounges"));
        using var scope = _factory.Services.CreateScope();
        // Read straight from the context, the access point still exists after the lounge delete,
        // marked deleted and offline.
        var accessPoint = scope.ServiceProvider.GetRequiredService<AirportWifiDbContext>().AccessPoints.Single(ap => ap.LoungeId == loungeId);

        Assert.Equal(HttpStatusCode.BadRequest, unknownManager.StatusCode);
        Assert.Equal("Lou Boss", (string)listed["managerName"]!);
        Assert.Equal("AP-G", (string)listed["accessPoints"]![0]!["name"]!);
        Assert.DoesNotContain(afterDelete.AsArray(), l => (int)l!["id"]! == loungeId);
        Assert.True(accessPoint.IsDeleted && !accessPoint.IsOnline);
    }

    [Fact]
    public async Task Access_points_refuse_an_unknown_lounge_and_an_update_online_stamps_the_heartbeat()
    {
        var admin = await _factory.SignedInAsync();
        var loungeId = await CreateLoungeAsync(admin, "Silver");
        // Lounge id 9999 is taken to be absent from this test database.
        var unknown = await admin.PostAsJsonAsync("/api/access-points", new { name = "AP", macAddress = "AA:01", ipAddress = "10.0.0.2", loungeId = 9999 });
        var created = await DataAsync(admin.PostAsJsonAsync("/api/access-points", new { name = "AP-S", macAddress = "AA:02", ipAddress = "10.0.0.3", loungeId }));

        // A LoungeManager may update access points; setting isOnline true also fills
        // lastHeartbeatAt, which was null on creation.
        var updated = await DataAsync((await _factory.StaffAsync("LoungeManager")).PutAsJsonAsync($"/api/access-points/{created["id"]}",
            new { name = "AP-S", macAddress = "AA:02", ipAddress = "10.0.0.3", loungeId, isOnline = true }));

        Assert.Equal(HttpStatusCode.BadRequest, unknown.StatusCode);
        Assert.Null(created["lastHeartbeatAt"]);
        Assert.True((bool)updated["isOnline"]!);
        Assert.NotNull(updated["lastHeartbeatAt"]);
    }

    [Fact]
    public async Task Nas_secret_is_stored_hashed_never_returned_and_kept_when_left_blank()
    {
        var admin = await _factory.SignedInAsync();
        var created = await admin.PostAsJsonAsync("/api/nas-devices", new { name = "NAS-1", ipAddress = "10.1.1.1", sharedSecret = "radius-secret", vendorType = "Cisco" });
        var id = (int)(await ApiFactory.Json(created))["data"]!["id"]!;
        // An empty sharedSecret on update leaves the stored hash as it was while the other fields
        // change.
        await admin.PutAsJsonAsync($"/api/nas-devices/{id}", new { name = "NAS-1b", ipAddress = "10.1.1.2", vendorType = "Cisco", sharedSecret = "" });

        var listed = await admin.GetStringAsync("/api/nas-devices");
        using var scope = _factory.Services.CreateScope();
        var device = scope.ServiceProvider.GetRequiredService<AirportWifiDbContext>().NasDevices.Single(d => d.Id == id);

        Assert.DoesNotContain("radius-secret", await created.Content.ReadAsStringAsync() + listed);
        Assert.Contains("\"hasSharedSecret\":true", listed);
        Assert.Equal("NAS-1b", device.Name);
        // The stored value is the upper-case hex SHA-256 of the UTF-8 secret, so it matches only
        // if the blank update kept it.
        Assert.Equal(Convert.ToHexString(System.Security.Cryptography.SHA256.HashData("radius-secret"u8)), device.SharedSecretHash);
    }

    [Fact]
    public async Task Sessions_filter_by_status_and_a_second_disconnect_is_400()
    {
        var sessionId = await BoardingPassSessionAsync();
        var manager = await _factory.StaffAsync("LoungeManager");

        // The status filter is given both as lowercase active and as Disconnected, and both are
        // matched.
        var active = await DataAsync(manager.GetAsync("/api/sessions?status=active"));
        var first = await manager.PostAsync($"/api/sessions/{sessionId}/disconnect", null);
        // Disconnecting an already disconnected session is refused with 400.
        var second = await manager.PostAsync($"/api/sessions/{sessionId}/disconnect", null);
        var disconnected = await DataAsync(manager.GetAsync("/api/sessions?status=Disconnected"));

        Assert.Contains(active.AsArray(), s => (int)s!["id"]! == sessionId);
        Assert.Equal(HttpStatusCode.OK, first.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, second.StatusCode);
        Assert.All(disconnected.AsArray(), s => Assert.Equal("Disconnected", (string)s!["status"]!));
        Assert.Contains(disconnected.AsArray(), s => (int)s!["id"]! == sessionId);
    }

    [Fact]
    public async Task Settings_are_seeded_on_first_read_and_checked_on_update()
    {
        var admin = await _factory.SignedInAsync();

        var settings = await DataAsync(admin.GetAsync("/api/settings"));
        // Zero expiry minutes and an unlisted provider name give 400, an unknown key gives 404,
        // and Twilio is accepted.
        var zero = await admin.PutAsJsonAsync("/api/settings/Otp.ExpiryMinutes", new { value = "0" });
        var provider = await admin.PutAsJsonAsync("/api/settings/Sms.ProviderName", new { value = "Pigeon" });
        var unknown = await admin.PutAsJsonAsync("/api/settings/No.Such", new { value = "1" });
        var changed = await DataAsync(admin.PutAsJsonAsync("/api/settings/Sms.ProviderName", new { value = "Twilio" }));

        // Six settings exist after the first read, seeded by that read itself.
        Assert.Equal(6, settings.AsArray().Count);
        Assert.Equal(HttpStatusCode.BadRequest, zero.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, provider.StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        Assert.Equal("Twilio", (string)changed["value"]!);
    }

    [Fact]
    public async Task Roles_list_the_four_roles_with_their_user_counts()
    {
        await _factory.StaffAsync("HelpDesk");

        var roles = await DataAsync((await _factory.SignedInAsync()).GetAsync("/api/roles"));

        // Roles come back in ladder order; only the seed admin holds SuperAdmin, while HelpDesk
        // counts at least the user just made.
        Assert.Equal(new[] { "SuperAdmin", "AirportAdmin", "LoungeManager", "HelpDesk" }, roles.AsArray().Select(r => (string)r!["name"]!));
        Assert.Equal(1, (int)roles[0]!["userCount"]!);
        Assert.True((int)roles[3]!["userCount"]! >= 1);
    }

    [Fact]
    public async Task Audit_log_shows_a_change_with_the_acting_users_name()
    {
        var admin = await _factory.SignedInAsync();
        var loungeId = await CreateLoungeAsync(admin, "Audited");

        var logs = await DataAsync(admin.GetAsync("/api/audit-logs"));

        // Expects the acting user's name, Super Admin, on the lounge's Create row.
        Assert.Contains(logs.AsArray(), l => (string)l!["action"]! == "Create" && (string)l["entityName"]! == "Lounge"
            && (string)l["entityId"]! == loungeId.ToString() && (string?)l["userName"] == "Super Admin");
    }

    [Fact]
    public async Task Sms_log_shows_each_message_with_the_code_masked()
    {
        await _factory.CreateClient().PostAsJsonAsync("/api/otp/request", new { mobileNumber = "+442000000001" });

        var logs = await DataAsync((await _factory.StaffAsync("HelpDesk")).GetAsync("/api/sms-logs"));

        var row = logs.AsArray().Single(l => (string)l!["mobileNumber"]! == "+442000000001")!;
        Assert.Contains("******", (string)row["message"]!);
        // The six-digit code is taken from the message the recording provider kept, and it must
        // not appear in the stored log text.
        Assert.DoesNotContain(System.Text.RegularExpressions.Regex.Match(_factory.SentSms["+442000000001"], @"\d{6}").Value, (string)row["message"]!);
    }

    [Fact]
    public async Task Radius_log_lists_the_rows_of_the_table()
    {
        using (var scope = _factory.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<AirportWifiDbContext>();
            // Rows are added in their own scope and saved before the request, so the API reads
            // them from the database.
            db.RadiusLogs.Add(new RadiusLog { PacketType = RadiusPacketType.AccessAccept, NasIpAddress = "10.1.1.1", Result = LogResult.Success });
            await db.SaveChangesAsync();
        }

        var logs = await DataAsync((await _factory.StaffAsync("HelpDesk")).GetAsync("/api/radius-logs"));

        Assert.Contains(logs.AsArray(), l => (string)l!["packetType"]! == "AccessAccept" && (string)l["nasIpAddress"]! == "10.1.1.1");
    }

    [Fact]
    public async Task Reports_summarise_the_window_and_fall_back_to_30_days()
    {
        await BoardingPassSessionAsync();
        var admin = await _factory.SignedInAsync();

        var week = await DataAsync(admin.GetAsync("/api/reports/summary?days=7"));
        var fallback = await DataAsync(admin.GetAsync("/api/reports/summary?days=0"));

        // Seven days give seven trend entries, and the last one holds today, which includes the
        // session made above; peak hours come back as 24 hourly buckets.
        Assert.Equal(7, week["sessionTrend"]!.AsArray().Count);
        Assert.True((int)week["sessionTrend"]![6]!["count"]! >= 1);
        Assert.Equal(24, week["peakHours"]!.AsArray().Count);
        Assert.Contains(week["authentication"]!["byMethod"]!.AsArray(), m => (string)m!["method"]! == "BoardingPass");
        // A days value of zero falls back to a 30-day window.
        Assert.Equal(30, (int)fallback["days"]!);
    }
}
