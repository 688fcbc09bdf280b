namespace MembershipPortal.Domain.Entities;

/// <summary>A branch where one squad meets for one organization.</summary>
public class SquadLocation
{
    public int Id { get; set; }
    public string BranchName { get; set; } = string.Empty;
    public DateTime? DeletedAt { get; set; }

    public Guid SquadId { get; set; }
    public Squad Squad { get; set; } = null!;
    public int OrganizationId { get; set; }
    public Organization Organization { get; set; } = null!;
}
