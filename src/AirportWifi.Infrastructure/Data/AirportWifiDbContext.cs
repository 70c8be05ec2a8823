using AirportWifi.Domain.Entities;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.Infrastructure.Data;

/// <summary>
/// Identity tables and the airport's own entities in one SQLite database, made at start with
/// EnsureCreated.
/// </summary>
public class AirportWifiDbContext : IdentityDbContext<ApplicationUser>
{
    public AirportWifiDbContext(DbContextOptions<AirportWifiDbContext> options) : base(options)
    {
    }

    public DbSet<Lounge> Lounges => Set<Lounge>();
    public DbSet<AccessPoint> AccessPoints => Set<AccessPoint>();
    public DbSet<AuditLog> AuditLogs => Set<AuditLog>();
    public DbSet<AuthenticationLog> AuthenticationLogs => Set<AuthenticationLog>();
    public DbSet<NASDevice> NasDevices => Set<NASDevice>();
    public DbSet<RadiusLog> RadiusLogs => Set<RadiusLog>();
    public DbSet<WifiSession> WifiSessions => Set<WifiSession>();
    public DbSet<SMSLog> SmsLogs => Set<SMSLog>();
    public DbSet<Setting> Settings => Set<Setting>();
    public DbSet<OTPRequest> OtpRequests => Set<OTPRequest>();
    public DbSet<PassportDetails> PassportDetails => Set<PassportDetails>();
    public DbSet<BoardingPassDetails> BoardingPassDetails => Set<BoardingPassDetails>();
    public DbSet<RefreshToken> RefreshTokens => Set<RefreshToken>();

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        // A traveller's session has no staff user, and a passport may be verified without a name.
        builder.Entity<WifiSession>().Property(s => s.UserId).IsRequired(false);
        builder.Entity<PassportDetails>().Property(p => p.FullName).IsRequired(false);
    }
}
