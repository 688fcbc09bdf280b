/*
 * Turns a principal into its user's "permission" claims.
 */
using System.Security.Claims;

namespace MembershipPortal.Application.Interfaces.Auth;

public interface IUserPermissionService
{
    Task<IEnumerable<Claim>> GetUserPermissionClaimsAsync(ClaimsPrincipal principal);
}
