/*
 * User-to-role join row with a navigation to its role.
 */
using Microsoft.AspNetCore.Identity;

namespace MembershipPortal.Domain.Entities.Auth;

public class ApplicationUserRole : IdentityUserRole<string>
{
    public ApplicationRole Role { get; set; } = null!;
}
