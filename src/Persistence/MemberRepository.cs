/*
 * Builds filtered, sorted and paged database queries over members for listing screens, and loads a
 * single member with its related records. GetMembersAsync composes one query: it drops
 * soft-deleted rows, eager-loads related entities, then applies optional squad scoping, a
 * free-text search, per-field filters and a sort. GetMembersPagedAsync runs that query twice, once
 * to count and once to fetch a page. The renewal-status filter is delegated to a helper that turns
 * a comma-separated list into OR-ed conditions.
 */
using MembershipPortal.Application.Interfaces.Persistence;
using MembershipPortal.Shared.Enums;
using MembershipPortal.Domain.Common.Models;
using MembershipPortal.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace MembershipPortal.Infrastructure.Persistence;

/// <summary>
/// Repository for members, adding list and detail queries on top of the generic Guid-keyed base
/// repository.
/// </summary>
public class MemberRepository : Repository<Member, Guid>, IMemberRepository
{
    /// <summary>
    /// The same context instance is also passed to the base class, so both query through one unit
    /// of work.
    /// </summary>
    private readonly MembershipPortalDbContext _context;

    public MemberRepository(MembershipPortalDbContext context) : base(context)
    {
        _context = context;
    }

    /// <summary>
    /// Builds a composable IQueryable with field-specific filters + squad scoping.
    /// Returns IQueryable so callers can page or project the result further.
    /// </summary>
    public IQueryable<Member> GetMembersAsync(QueryParameters parameters, Guid? squadId = null)
    {
        // AsNoTracking: comprehensive/paged lookups are read-only — no change tracking required.
        // AsSplitQuery: prevents the multi-join cartesian explosion when eager-loading
        // PaymentTransactions alongside the other collection navigations (Renewals).
        IQueryable<Member> query = _context.Members
            .AsNoTracking()
            .Where(m => m.DeletedAt == null)
            .Include(m => m.MembershipType)
            .Include(m => m.SquadLocation)
                .ThenInclude(sl => sl.Organization)
            .Include(m => m.SquadLocation)
                .ThenInclude(sl => sl.Squad)
            .Include(m => m.PaymentTransactions.Where(pt => pt.Status == PaymentStatus.Successful))
                .ThenInclude(pt => pt.ProcessedBy)
            .Include(m => m.Renewals)
                .ThenInclude(r => r.PaymentTransaction)
            .AsSplitQuery();

        // Scope to squad branch if provided
        if (squadId.HasValue)
        {
            // Scoping goes through the member's location to its squad, so members whose location
            // belongs to another squad are excluded.
            query = query.Where(m => m.SquadLocation.Squad.Id == squadId.Value);
        }

        // Apply global search (Search box) — searches memberNo, fullName, email, phone
        if (!string.IsNullOrEmpty(parameters.SearchTerm))
        {
            // The search is a case-insensitive substring match: a member matches if any of the
            // four fields contains the term. The search result is then AND-ed with every field
            // filter below.
            var term = parameters.SearchTerm.ToLower();
            query = query.Where(m =>
                m.MemberNo.ToLower().Contains(term) ||
                m.FullName.ToLower().Contains(term) ||
                m.Email.ToLower().Contains(term) ||
                m.MobileNo.ToLower().Contains(term));
        }

        // Field-specific filters (from Filters dict)
        foreach (var filter in parameters.Filters)
        {
            // Values are lowercased for the text comparisons, but the date filters parse the
            // original filter.Value instead. Each recognised filter narrows the query further, so
            // several filters combine with AND.
            var value = filter.Value.ToLower();
            if (string.IsNullOrEmpty(value)) continue;

            // Keys are matched case-insensitively. Unknown keys and values that fail to parse
            // leave the query unchanged rather than raising an error. The payment-status filter
            // tests all of a member's transactions in the database, not just the successful ones
            // loaded by the Include above.
            query = filter.Key.ToLower() switch
            {
                "memberno" => query.Where(m => m.MemberNo.ToLower().Contains(value)),
                "fullname" => query.Where(m => m.FullName.ToLower().Contains(value)),
                "bloodgroup" => query.Where(m => m.BloodGroup != null && m.BloodGroup.ToLower().Contains(value)),
                "email" => query.Where(m => m.Email != null && m.Email.ToLower().Contains(value)),
                "mobileno" => query.Where(m => m.MobileNo != null && m.MobileNo.ToLower().Contains(value)),
                "status" => Enum.TryParse<MemberStatus>(value, true, out var ms)
                    ? query.Where(m => m.Status == ms)
                    : query,
                "datejoined.from" => DateTime.TryParse(filter.Value, out var df)
                    ? query.Where(m => m.DateJoined >= df)
                    : query,
                "datejoined.to" => DateTime.TryParse(filter.Value, out var dt)
                    ? query.Where(m => m.DateJoined <= dt)
                    : query,
                "ismailingenabled" => bool.TryParse(value, out var ime)
                    ? query.Where(m => m.IsMailingEnabled == ime)
                    : query,
                "membershiptype.name" => query.Where(m => m.MembershipType.Name.ToLower().Contains(value)),
                "membershiptypeid" => int.TryParse(value, out var mtId)
                    ? query.Where(m => m.MembershipTypeId == mtId)
                    : query,
                "squadlocation.branchname" => query.Where(m => m.SquadLocation.BranchName.ToLower().Contains(value)),
                "squadlocation.organization.name" => query.Where(m => m.SquadLocation.Organization.Name.ToLower().Contains(value)),
                "squadlocation.organization.code" => query.Where(m => m.SquadLocation.Organization.Code.ToLower().Contains(value)),
                "squadlocation.squad.name" => query.Where(m => m.SquadLocation.Squad.Name.ToLower().Contains(value)),
                "squadlocation.squad.code" => query.Where(m => m.SquadLocation.Squad.Code.ToLower().Contains(value)),
                "paymenttransactions.status" => Enum.TryParse<PaymentStatus>(value, true, out var ps)
                    ? query.Where(m => m.PaymentTransactions.Any(pt => pt.Status == ps))
                    : query,
                "expirydate.from" => DateTime.TryParse(filter.Value, out var ef)
                    ? query.Where(m => m.ExpiryDate >= ef)
                    : query,
                "expirydate.to" => DateTime.TryParse(filter.Value, out var et)
                    ? query.Where(m => m.ExpiryDate <= et)
                    : query,
                "renewalstatus" => ApplyRenewalStatusFilter(query, filter.Value),
                _ => query
            };
        }

        // Sort by the requested field; default is a composite sort by squad, organization, branch and member no.
        query = parameters.SortBy?.ToLower() switch
        {
            "memberno" => parameters.SortDescending
                ? query.OrderByDescending(m => m.MemberNo)
                : query.OrderBy(m => m.MemberNo),
            "fullname" => parameters.SortDescending
                ? query.OrderByDescending(m => m.FullName)
                : query.OrderBy(m => m.FullName),
            "datejoined" => parameters.SortDescending
                ? query.OrderByDescending(m => m.DateJoined)
                : query.OrderBy(m => m.DateJoined),
            "status" => parameters.SortDescending
                ? query.OrderByDescending(m => m.Status)
                : query.OrderBy(m => m.Status),
            "squadlocation.organization.name" => parameters.SortDescending
                ? query.OrderByDescending(m => m.SquadLocation.Organization.Name)
                : query.OrderBy(m => m.SquadLocation.Organization.Name),
            _ => query.OrderBy(m => m.SquadLocation.Squad.Code)
                .ThenBy(m => m.SquadLocation.Organization.Code)
                .ThenBy(m => m.SquadLocation.BranchName)
                .ThenBy(m => m.MemberNo)
        };

        // Nothing has run against the database yet. Every path through the sort switch applies an
        // OrderBy, because a null SortBy falls through to the composite default. That gives
        // Skip/Take in the paged method a defined order.
        return query;
    }

    public async Task<PagedResult<Member>> GetMembersPagedAsync(QueryParameters parameters, Guid? squadId = null)
    {
        var query = GetMembersAsync(parameters, squadId);
        // The count runs on the filtered query before paging, so TotalCount is the number of all
        // matches, not the size of the page. Counting and fetching are two separate database
        // round-trips.
        var totalCount = await query.CountAsync();
        
        // Skip/Take pagination
        var items = await query
            .Skip(parameters.Skip)
            .Take(parameters.PageSize)
            .ToListAsync();

        // Page and PageSize are echoed from the request. Items may be shorter than PageSize on the
        // last page, or empty past the end.
        return new PagedResult<Member>
        {
            Items = items,
            TotalCount = totalCount,
            Page = parameters.Page,
            PageSize = parameters.PageSize
        };
    }

    /// <summary>
    /// Unlike the list query, this loads every payment transaction, not only successful ones, plus
    /// the CreatedBy and UpdatedBy users. It returns null when no row has the id.
    /// </summary>
    public async Task<Member?> GetMemberByIdAsync(Guid id)
    {
        // AsSplitQuery: prevents the multi-join cartesian explosion
        return await _context.Members
            .AsNoTracking()
            .Where(m => m.Id == id)
            .Include(m => m.MembershipType)
            .Include(m => m.SquadLocation)
                .ThenInclude(sl => sl.Organization)
            .Include(m => m.SquadLocation)
                .ThenInclude(sl => sl.Squad)
            .Include(m => m.PaymentTransactions)
                .ThenInclude(pt => pt.ProcessedBy)
            .Include(m => m.Renewals)
                .ThenInclude(r => r.PaymentTransaction)
            .Include(m => m.CreatedBy)
            .Include(m => m.UpdatedBy)
            .AsSplitQuery()
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// The value is a comma-separated list of renewal statuses. A member is kept if it satisfies
    /// the condition of any listed status, and it can satisfy several conditions at once.
    /// </summary>
    private static IQueryable<Member> ApplyRenewalStatusFilter(IQueryable<Member> query, string value)
    {
        // Each part is parsed case-insensitively and parts that fail are dropped. For example,
        // "soontoexpire,renewed,xyz" yields [SoonToExpire, Renewed].
        var statuses = value.Split(',')
            .Select(v => Enum.TryParse<RenewalStatus>(v, true, out var s) ? (RenewalStatus?)s : null)
            .Where(s => s.HasValue)
            .Select(s => s!.Value)
            .ToList();

        // If no part parsed, for example with an empty string, the query is returned unfiltered
        // instead of matching nothing.
        if (!statuses.Any()) return query;

        // The cutoff is today plus 30 days. Already-expired members also count as soon to expire,
        // because their expiry is before the cutoff, and a member with no renewals passes the All
        // check vacuously. None requires either no expiry date, or an expiry after the cutoff
        // together with no renewals at all. So a member expiring beyond 30 days that has any
        // renewal fails None, and fails SoonToExpire because its expiry is past the cutoff.
        return query.Where(m =>
            // Soon to Expire: expiry within next 30 days, no successful renewal payment yet
            (statuses.Contains(RenewalStatus.SoonToExpire) &&
                m.ExpiryDate != null &&
                m.ExpiryDate <= DateTime.Today.AddDays(30) &&
                m.Renewals.All(r => r.PaymentTransaction.Status != PaymentStatus.Successful)) ||

            // For Renewal: a renewal with a pending payment whose new expiry date equals the current one
            (statuses.Contains(RenewalStatus.ForRenewal) &&
                m.Renewals.Any(r =>
                    r.PaymentTransaction.Status == PaymentStatus.Pending &&
                    r.NewExpiryDate == m.ExpiryDate)) ||

            // Renewed: a renewal payment was successful
            (statuses.Contains(RenewalStatus.Renewed) &&
                m.Renewals.Any(r =>
                    r.PaymentTransaction.Status == PaymentStatus.Successful)) ||

            // None: no expiry date, or no imminent expiry and no renewals
            (statuses.Contains(RenewalStatus.None) &&
                (m.ExpiryDate == null ||
                    (m.ExpiryDate > DateTime.Today.AddDays(30) &&
                     !m.Renewals.Any())))
        );
    }
}
