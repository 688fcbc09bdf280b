/*
 * Carries a single permission string as an authorization requirement, which the handler matches
 * against the user's "permission" claims.
 */
using Microsoft.AspNetCore.Authorization;

namespace MembershipPortal.Infrastructure.Authorization
{
    public class PermissionRequirement : IAuthorizationRequirement
    {
        public PermissionRequirement(string permission)
        {
            Permission = permission;
        }

        public string Permission { get; }
    }
}
