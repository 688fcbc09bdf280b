/*
 * Identity role that also lists the permissions it grants.
 */
using Microsoft.AspNetCore.Identity;

namespace MembershipPortal.Domain.Entities.Auth;

public class ApplicationRole : IdentityRole
{
    public ICollection<RolePermission> RolePermissions { get; set; } = new List<RolePermission>();
}
