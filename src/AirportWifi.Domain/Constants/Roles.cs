/*
 * Role name constants, with All listing the same four strings in declaration order; editing a
 * constant changes All too.
 */
namespace AirportWifi.Domain.Constants;

public static class Roles
{
    public const string SuperAdmin = "SuperAdmin";
    public const string AirportAdmin = "AirportAdmin";
    public const string LoungeManager = "LoungeManager";
    public const string HelpDesk = "HelpDesk";

    public static readonly string[] All =
    {
        SuperAdmin, AirportAdmin, LoungeManager, HelpDesk
    };
}
