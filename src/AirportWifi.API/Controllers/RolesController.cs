/*
 * Lists every role named in Roles.All for admins, with a fixed description and the number of users
 * who hold it. Each name is looked up in the Identity role store, and a role missing from the
 * store is still returned, with zero users.
 */
using AirportWifi.Application.DTOs;
using AirportWifi.Domain.Constants;
using AirportWifi.Domain.Entities;
using AirportWifi.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace AirportWifi.API.Controllers;

[ApiController]
[Route("api/[controller]")]
[Authorize(Policy = AppPolicies.RequireAirportAdmin)]
public class RolesController : ControllerBase
{
    private readonly RoleManager<IdentityRole> _roleManager;
    private readonly UserManager<ApplicationUser> _userManager;

    public RolesController(
        RoleManager<IdentityRole> roleManager,
        UserManager<ApplicationUser> userManager)
    {
        _roleManager = roleManager;
        _userManager = userManager;
    }

    /// <summary>
    /// Fixed descriptions keyed by role name. A role missing here is shown with an empty
    /// description rather than causing an error.
    /// </summary>
    private static readonly Dictionary<string, string> RoleDescriptions = new()
    {
        [Roles.SuperAdmin] = "Full access across every airport, lounge, and setting — including managing other admins.",
        [Roles.AirportAdmin] = "Manages users, RADIUS/NAS configuration, and settings for the airport.",
        [Roles.LoungeManager] = "Manages access points and sessions for their assigned lounge(s).",
        [Roles.HelpDesk] = "Read-only access to sessions and logs to assist guests; no configuration access."
    };

    [HttpGet]
    public async Task<ActionResult<ApiResponse<List<RoleDto>>>> GetAll(CancellationToken cancellationToken)
    {
        var roles = new List<RoleDto>();

        foreach (var roleName in Roles.All)
        {
            var role = await _roleManager.FindByNameAsync(roleName);
            // Members are counted only when the role exists in the store. Otherwise the count is 0
            // and no membership query runs.
            var userCount = role is null ? 0 : (await _userManager.GetUsersInRoleAsync(roleName)).Count;

            // When the role is not in the store, the Id falls back to the role name, so every
            // entry still carries a non-null Id.
            roles.Add(new RoleDto
            {
                Id = role?.Id ?? roleName,
                Name = roleName,
                Description = RoleDescriptions.GetValueOrDefault(roleName, string.Empty),
                UserCount = userCount
            });
        }

        return Ok(ApiResponse<List<RoleDto>>.Ok(roles));
    }
}
