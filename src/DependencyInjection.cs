/*
 * Wires persistence and permission-based authorization into one service collection, used by both
 * the example and the tests. The context and the scoped services live per scope, so everything
 * resolved in one scope shares a single context. At sign-in, the claims transformation adds
 * permission claims, and each named policy then requires the matching permission through
 * PermissionAuthorizationHandler.
 */
using MembershipPortal.Application.Interfaces;
using MembershipPortal.Application.Interfaces.Auth;
using MembershipPortal.Application.Interfaces.Persistence;
using MembershipPortal.Domain.Entities.Auth;
using MembershipPortal.Infrastructure.Authorization;
using MembershipPortal.Infrastructure.Persistence;
using MembershipPortal.Infrastructure.Services;
using MembershipPortal.Shared.Constants;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace MembershipPortal.Infrastructure;

public static class DependencyInjection
{
    /// <summary>
    /// Registers the DbContext on PostgreSQL, Identity's user store, the repository and services,
    /// the permission claims transformation, and one authorization policy per permission.
    /// </summary>
    public static IServiceCollection AddInfrastructure(this IServiceCollection services, string connectionString)
    {
        services.AddDbContext<MembershipPortalDbContext>(options => options.UseNpgsql(connectionString));
        // Identity core with roles on the same context gives the user and role stores that the
        // Users set and role tables rely on.
        services.AddIdentityCore<ApplicationUser>()
            .AddRoles<ApplicationRole>()
            .AddEntityFrameworkStores<MembershipPortalDbContext>();

        services.AddScoped<IMemberRepository, MemberRepository>();
        services.AddScoped<ISquadLocationService, SquadLocationService>();
        services.AddScoped<IUserPermissionService, UserPermissionService>();
        services.AddScoped<IClaimsTransformation, PermissionsClaimsTransformation>();
        services.AddSingleton<IAuthorizationHandler, PermissionAuthorizationHandler>();

        services.AddAuthorization(options =>
        {
            // The foreach variable is fresh on each pass, so each lambda captures its own name.
            // Each policy is named after its permission and requires exactly that permission.
            foreach (var (permission, _) in Permissions.GetAllPermissions())
            {
                options.AddPolicy(permission, policy => policy.Requirements.Add(new PermissionRequirement(permission)));
            }
        });

        return services;
    }
}
