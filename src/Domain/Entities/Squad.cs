/*
 * Squad keyed by Guid. Inactive squads drop out of location lists.
 */
namespace MembershipPortal.Domain.Entities;

public class Squad
{
    public Guid Id { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}
