/*
 * Named kind of membership, such as Regular or Junior.
 */
namespace MembershipPortal.Domain.Entities;

public class MembershipType
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
