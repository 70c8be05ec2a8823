using Microsoft.AspNetCore.Identity;

namespace AirportWifi.Domain.Entities;

/// <summary>
/// Staff account; travellers have none.
/// </summary>
public class ApplicationUser : IdentityUser
{
    public string FullName { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
