/*
 * Identity user with a navigation to its role assignments.
 */
using Microsoft.AspNetCore.Identity;

namespace MembershipPortal.Domain.Entities.Auth;

public class ApplicationUser : IdentityUser
{
    public ICollection<ApplicationUserRole> UserRoles { get; set; } = new List<ApplicationUserRole>();
}
