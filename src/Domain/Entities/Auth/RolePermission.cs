/*
 * Join row granting one permission to one role.
 */
namespace MembershipPortal.Domain.Entities.Auth;

public class RolePermission
{
    public string RoleId { get; set; } = string.Empty;
    public int PermissionId { get; set; }
    public Permission Permission { get; set; } = null!;
}
