/*
 * For authenticated users, fetches permission claims from the permission service and attaches them
 * to the principal as an extra identity, so permission checks can find them; other principals
 * return unchanged.
 */
using MembershipPortal.Application.Interfaces.Auth;
using Microsoft.AspNetCore.Authentication;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace MembershipPortal.Infrastructure.Authorization;

public class PermissionsClaimsTransformation(IUserPermissionService userPermissionService) : IClaimsTransformation
{
    readonly IUserPermissionService _userPermissionService = userPermissionService;

    public async Task<ClaimsPrincipal> TransformAsync(ClaimsPrincipal principal)
    {
        // A principal with no identity counts as unauthenticated.
        bool isAuthenticated = principal.Identity?.IsAuthenticated ?? false;
        if (isAuthenticated)
        {
            IEnumerable<Claim> permissionClaims = await _userPermissionService
                .GetUserPermissionClaimsAsync(principal);

            // This identity has no authentication type, so it reports itself as not authenticated.
            ClaimsIdentity identity = new ClaimsIdentity(permissionClaims);
            principal.AddIdentity(identity);
        }

        return principal;
    }
}
