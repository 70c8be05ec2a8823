/*
 * Builds and starts the web API. It registers controllers, the SQLite-backed DbContext, Identity
 * users and roles, JWT bearer authentication, the role-ladder policies and the application
 * services. Before serving, it prepares the database. At startup it creates the schema if the
 * database has none and adds any missing role. When a seed password is configured and the seed
 * user is absent, it also creates the first SuperAdmin. A small middleware is added before the
 * controllers are mapped, so it wraps them and turns sign-in and registration failures into
 * enveloped 401 and 400 answers.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;
using AirportWifi.Application.Interfaces;
using AirportWifi.Application.Services;
using AirportWifi.Domain.Constants;
using AirportWifi.Domain.Entities;
using AirportWifi.Domain.Interfaces;
using AirportWifi.Infrastructure.Data;
using AirportWifi.Infrastructure.Repositories;
using AirportWifi.Infrastructure.Services;
using AirportWifi.Shared.Exceptions;
using AirportWifi.Shared.Models;
using AirportWifi.Stubs;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;

var builder = WebApplication.CreateBuilder(args);
var configuration = builder.Configuration;

builder.Services.AddControllers();
builder.Services.AddHttpContextAccessor();
// AddDbContext registers the context per request scope, which is what lets every scoped service
// below share one context within a request.
builder.Services.AddDbContext<AirportWifiDbContext>(options =>
    options.UseSqlite(configuration.GetConnectionString("DefaultConnection")));

builder.Services.AddIdentityCore<ApplicationUser>()
    .AddRoles<IdentityRole>()
    .AddEntityFrameworkStores<AirportWifiDbContext>();

// Bearer tokens only, so a protected route without a token answers 401 rather than redirecting.
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
    .AddJwtBearer(options => options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidIssuer = configuration["Jwt:Issuer"],
        ValidAudience = configuration["Jwt:Audience"],
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Jwt:Key"]!)),
        ValidAlgorithms = new[] { SecurityAlgorithms.HmacSha256 },
        ClockSkew = TimeSpan.Zero
    });

// The role ladder: each policy admits its role and every role above it.
builder.Services.AddAuthorization(options =>
{
    options.AddPolicy(AppPolicies.RequireSuperAdmin, p => p.RequireRole(Roles.SuperAdmin));
    options.AddPolicy(AppPolicies.RequireAirportAdmin, p => p.RequireRole(Roles.SuperAdmin, Roles.AirportAdmin));
    options.AddPolicy(AppPolicies.RequireLoungeManager, p => p.RequireRole(Roles.SuperAdmin, Roles.AirportAdmin, Roles.LoungeManager));
    options.AddPolicy(AppPolicies.RequireHelpDesk, p => p.RequireRole(Roles.All));
});

// Every service is scoped, so one request gets one instance of each, all over the same DbContext;
// the tests swap the SMS provider for a recording one.
builder.Services.AddScoped(typeof(IRepository<>), typeof(Repository<>));
builder.Services.AddScoped<ISettingsProvider, SettingsProvider>();
builder.Services.AddScoped<ISmsProvider, LoggingSmsProvider>();
builder.Services.AddScoped<IOtpService, OtpService>();
builder.Services.AddScoped<IPassportService, PassportService>();
builder.Services.AddScoped<IBoardingPassService, BoardingPassService>();
builder.Services.AddScoped<ITokenService, TokenService>();
builder.Services.AddScoped<IRefreshTokenStore, RefreshTokenStore>();
builder.Services.AddScoped<IAuthService, AuthService>();
builder.Services.AddScoped<ICurrentUserService, CurrentUserService>();
builder.Services.AddScoped<IAuditLogger, AuditLogger>();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema only when the database does not exist yet and does not alter
    // an existing one.
    await scope.ServiceProvider.GetRequiredService<AirportWifiDbContext>().Database.EnsureCreatedAsync();

    var roleManager = scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>();
    // Creating only the missing roles keeps this step repeatable on every start.
    foreach (var role in Roles.All)
    {
        if (!await roleManager.RoleExistsAsync(role))
        {
            await roleManager.CreateAsync(new IdentityRole(role));
        }
    }

    // There is no self-registration: the first SuperAdmin comes from configuration.
    var seedAdmin = configuration.GetSection("SeedAdmin");
    var userManager = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
    // An empty or absent seed password skips seeding altogether, and an existing user of that name
    // is left untouched, so a restart does not reset its password.
    if (!string.IsNullOrEmpty(seedAdmin["Password"]) && await userManager.FindByNameAsync(seedAdmin["UserName"]!) is null)
    {
        var admin = new ApplicationUser { UserName = seedAdmin["UserName"], Email = seedAdmin["Email"], FullName = seedAdmin["FullName"] ?? string.Empty };
        var result = await userManager.CreateAsync(admin, seedAdmin["Password"]!);
        if (!result.Succeeded)
        {
            // Throwing here stops the app from starting, so a password that Identity's rules
            // refuse shows up at once rather than leaving the system with no admin.
            throw new InvalidOperationException("SeedAdmin: " + string.Join(" ", result.Errors.Select(e => e.Description)));
        }

        await userManager.AddToRoleAsync(admin, Roles.SuperAdmin);
    }
}

// A refused sign-in answers 401 and a rejected registration 400, both in the ApiResponse envelope.
app.Use(async (context, next) =>
{
    try
    {
        await next(context);
    }
    catch (Exception ex) when (ex is AuthenticationFailedException or ValidationException)
    {
        // AuthenticationFailedException maps to 401 and ValidationException to 400; any other
        // exception is not matched by the filter and passes on.
        context.Response.StatusCode = ex is AuthenticationFailedException ? StatusCodes.Status401Unauthorized : StatusCodes.Status400BadRequest;
        await context.Response.WriteAsJsonAsync(ApiResponse<object>.Fail(ex.Message));
    }
});

// Authentication runs before authorization so the policies see the roles carried in the bearer
// token.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();

public partial class Program
{
}
