/*
 * Named permission, keyed by an int id.
 */
namespace MembershipPortal.Domain.Entities.Auth;

public class Permission
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
