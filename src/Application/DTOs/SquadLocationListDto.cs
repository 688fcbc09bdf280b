/*
 * Flat row for one squad location, with DisplayName formatted as squad, organization and branch
 * joined by " - ", as in "North - River Club - Main".
 */
namespace MembershipPortal.Application.DTOs;

public class SquadLocationListDto
{
    public int SquadLocationId { get; set; }
    public string SquadCode { get; set; } = string.Empty;
    public string SquadName { get; set; } = string.Empty;
    public string OrganizationCode { get; set; } = string.Empty;
    public string OrganizationName { get; set; } = string.Empty;
    public string BranchName { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
}
