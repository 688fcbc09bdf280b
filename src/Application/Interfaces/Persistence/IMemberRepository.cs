/*
 * Member queries: a composable filtered and sorted query, a counted page of it, and one member
 * loaded with related data.
 */
using MembershipPortal.Domain.Common.Models;
using MembershipPortal.Domain.Entities;

namespace MembershipPortal.Application.Interfaces.Persistence;

public interface IMemberRepository
{
    IQueryable<Member> GetMembersAsync(QueryParameters parameters, Guid? squadId = null);

    Task<PagedResult<Member>> GetMembersPagedAsync(QueryParameters parameters, Guid? squadId = null);

    Task<Member?> GetMemberByIdAsync(Guid id);
}
