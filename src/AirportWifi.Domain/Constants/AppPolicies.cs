/*
 * Policy name constants; nameof makes each value equal its own identifier, so RequireHelpDesk
 * holds "RequireHelpDesk".
 */
namespace AirportWifi.Domain.Constants;

public static class AppPolicies
{
    public const string RequireSuperAdmin = nameof(RequireSuperAdmin);
    public const string RequireAirportAdmin = nameof(RequireAirportAdmin);
    public const string RequireLoungeManager = nameof(RequireLoungeManager);
    public const string RequireHelpDesk = nameof(RequireHelpDesk);
}
