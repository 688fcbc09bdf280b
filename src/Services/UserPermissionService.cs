/*
 * Turns the signed-in user's roles into permission claims. The user is resolved through
 * UserManager, then one database query loads whether they hold a role named "Admin" and the
 * distinct permission names granted through their roles. Admins instead receive every permission
 * the constants define.
 */
using System.Security.Claims;
using MembershipPortal.Application.Interfaces.Auth;
using MembershipPortal.Domain.Entities.Auth;
using MembershipPortal.Infrastructure.Persistence;
using MembershipPortal.Shared.Constants;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;

namespace MembershipPortal.Infrastructure.Services;

public class UserPermissionService : IUserPermissionService
{
    private readonly MembershipPortalDbContext _context;
    private readonly UserManager<ApplicationUser> _userManager;

    public UserPermissionService(
        UserManager<ApplicationUser> userManager,
        MembershipPortalDbContext context)
    {
        _userManager = userManager;
        _context = context;
    }

    public async Task<IEnumerable<Claim>> GetUserPermissionClaimsAsync(ClaimsPrincipal principal)
    {
        var user = await _userManager.GetUserAsync(principal);
        // When no user can be resolved from the principal, the method returns no claims rather
        // than throwing an error.
        if (user == null) return Enumerable.Empty<Claim>();

        var result = await _context.Users
            .Where(u => u.Id == user.Id)
            .Select(u => new
            {
                IsAdmin = u.UserRoles.Any(ur => ur.Role.Name == "Admin"),
                Permissions = u.UserRoles
                    .SelectMany(ur => ur.Role.RolePermissions)
                    .Select(rp => rp.Permission.Name)
                    .Distinct()
            })
            .FirstOrDefaultAsync();

        if (result == null) return Enumerable.Empty<Claim>();

        // Admin membership overrides role permissions, and the first element of each tuple in the
        // full permission list is used instead.
        var permissions = result.IsAdmin
            ? Permissions.GetAllPermissions().Select(p => p.Item1).ToList()
            : result.Permissions.ToList();

        // Each name becomes one claim of type "permission".
        return permissions.Select(p => new Claim("permission", p));
    }
}
