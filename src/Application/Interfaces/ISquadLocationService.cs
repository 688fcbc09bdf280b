/*
 * Lists active squad locations, optionally for one organization and narrowed by a trimmed,
 * case-insensitive search.
 */
using MembershipPortal.Application.DTOs;

namespace MembershipPortal.Application.Interfaces;

public interface ISquadLocationService
{
    Task<List<SquadLocationListDto>> GetSquadLocationsAsync(string? searchTerm = null);

    Task<List<SquadLocationListDto>> GetOrganizationSquadLocationsAsync(int organizationId, string? searchTerm = null);
}
