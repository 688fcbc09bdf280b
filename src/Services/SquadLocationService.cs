/*
 * Reads squad locations from the database context as flat list rows, either across all
 * organizations or for one organization. Both queries drop soft-deleted rows and rows whose squad
 * or organization is inactive. They can narrow the results by a case-insensitive substring search,
 * then sort and project to SquadLocationListDto inside the query. The two methods share the same
 * filter, search and projection steps and differ only in the organization constraint.
 */
using MembershipPortal.Application.DTOs;
using MembershipPortal.Application.Interfaces;
using MembershipPortal.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace MembershipPortal.Infrastructure.Services;

public class SquadLocationService : ISquadLocationService
{
    private readonly MembershipPortalDbContext _context;

    public SquadLocationService(MembershipPortalDbContext context)
    {
        _context = context;
    }

    public async Task<List<SquadLocationListDto>> GetSquadLocationsAsync(string? searchTerm = null)
    {
        // A location is kept only when DeletedAt is unset and both its squad and its organization
        // are active, so an inactive parent hides every location under it.
        var query = _context.SquadLocations
            .Include(sl => sl.Squad)
            .Include(sl => sl.Organization)
            .Where(sl => !sl.DeletedAt.HasValue &&
                         sl.Squad.IsActive &&
                         sl.Organization.IsActive);

        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            // Trimming and lowering the term once lets every field be lowered and compared the
            // same way, so "  North " matches a branch named "NORTH Hall".
            var search = searchTerm.Trim().ToLower();
            // A row passes when any one of the five code, name or branch fields contains the term.
            query = query.Where(sl =>
                sl.Squad.Code.ToLower().Contains(search) ||
                sl.Squad.Name.ToLower().Contains(search) ||
                sl.Organization.Code.ToLower().Contains(search) ||
                sl.Organization.Name.ToLower().Contains(search) ||
                sl.BranchName.ToLower().Contains(search));
        }

        // Rows sort by squad code, then organization code, then branch name, and DisplayName joins
        // the three names, for example "Juniors - Riverside Club - East".
        return await query
            .OrderBy(sl => sl.Squad.Code)
            .ThenBy(sl => sl.Organization.Code)
            .ThenBy(sl => sl.BranchName)
            .Select(sl => new SquadLocationListDto
            {
                SquadLocationId = sl.Id,
                SquadCode = sl.Squad.Code,
                SquadName = sl.Squad.Name,
                OrganizationCode = sl.Organization.Code,
                OrganizationName = sl.Organization.Name,
                BranchName = sl.BranchName,
                DisplayName = $"{sl.Squad.Name} - {sl.Organization.Name} - {sl.BranchName}"
            })
            .ToListAsync();
    }

    public async Task<List<SquadLocationListDto>> GetOrganizationSquadLocationsAsync(
        int organizationId,
        string? searchTerm = null)
    {
        // This is the same filter as the unscoped list plus a match on organization id, so an id
        // with no active organization gives an empty list.
        var query = _context.SquadLocations
            .Include(sl => sl.Squad)
            .Include(sl => sl.Organization)
            .Where(sl => !sl.DeletedAt.HasValue &&
                         sl.Squad.IsActive &&
                         sl.Organization.IsActive &&
                         sl.Organization.Id == organizationId);

        if (!string.IsNullOrWhiteSpace(searchTerm))
        {
            var search = searchTerm.Trim().ToLower();
            query = query.Where(sl =>
                sl.Squad.Code.ToLower().Contains(search) ||
                sl.Squad.Name.ToLower().Contains(search) ||
                sl.Organization.Code.ToLower().Contains(search) ||
                sl.Organization.Name.ToLower().Contains(search) ||
                sl.BranchName.ToLower().Contains(search));
        }

        return await query
            .OrderBy(sl => sl.Squad.Code)
            .ThenBy(sl => sl.Organization.Code)
            .ThenBy(sl => sl.BranchName)
            .Select(sl => new SquadLocationListDto
            {
                SquadLocationId = sl.Id,
                SquadCode = sl.Squad.Code,
                SquadName = sl.Squad.Name,
                OrganizationCode = sl.Organization.Code,
                OrganizationName = sl.Organization.Name,
                BranchName = sl.BranchName,
                DisplayName = $"{sl.Squad.Name} - {sl.Organization.Name} - {sl.BranchName}"
            })
            .ToListAsync();
    }
}
