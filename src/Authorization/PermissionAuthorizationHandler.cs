/*
 * Grants a permission requirement when the current user has a "permission" claim whose value
 * equals the requirement's permission string.
 */
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;

namespace MembershipPortal.Infrastructure.Authorization
{
    public class PermissionAuthorizationHandler
        : AuthorizationHandler<PermissionRequirement>
    {
       
        protected override Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            PermissionRequirement requirement)
        {
            if (context.User.HasClaim("permission", requirement.Permission))
            {
                context.Succeed(requirement);
            }
            // Returning without calling Succeed leaves the requirement unmet but not failed, so
            // another handler can still satisfy it.
            return Task.CompletedTask;
        }
    }
}
