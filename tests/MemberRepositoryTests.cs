/*
 * Checks IMemberRepository against the fixture's seeded database, resolving it from the test's own
 * scope. Most expectations are member numbers joined by commas, so one string pins down both which
 * members come back and in what order. The tests cover search, filters, sorting, squad scoping,
 * paging, loading related data for one member, and leaving out soft-deleted members.
 */
using MembershipPortal.Application.Interfaces.Persistence;
using MembershipPortal.Domain.Common.Models;
using MembershipPortal.Domain.Entities;
using MembershipPortal.Shared.Enums;
using Microsoft.EntityFrameworkCore;

namespace MembershipPortal.Tests;

public class MemberRepositoryTests(DatabaseFixture fixture) : DatabaseTest(fixture)
{
    IMemberRepository Members => Get<IMemberRepository>();

    /// <summary>
    /// Joins member numbers with commas, giving an empty string when nothing matches.
    /// </summary>
    async Task<string> MemberNos(QueryParameters parameters, Guid? squadId = null) =>
        string.Join(",", await Members.GetMembersAsync(parameters, squadId).Select(m => m.MemberNo).ToListAsync());

    [Fact]
    public async Task GetMembers_SearchesFiltersSortsAndScopesToSquad()
    {
        var north = await Db.Set<Squad>().SingleAsync(s => s.Code == "N");
        var regular = await Db.Set<MembershipType>().SingleAsync(t => t.Name == "Regular");
        var parameters = new QueryParameters
        {
            SearchTerm = "EXAMPLE.ORG",
            Filters = { ["membershiptypeid"] = regular.Id.ToString() },
            SortBy = "FullName",
            SortDescending = true
        };

        // The search matches every email in any case. The Regular filter drops Adam, the North
        // scope drops Bob, and Eve is deleted. Sorting by name descending gives Dana, Carol,
        // Alice.
        Assert.Equal("M006,M003,M001", await MemberNos(parameters, north.Id));
    }

    /// <summary>
    /// Each term matches one column in any case. "000 001" finds Alice, whose mobile is "0400 000 "
    /// plus "001", the number after its M.
    /// </summary>
    [Theory]
    [InlineData("m003", "M003")]
    [InlineData("JONES", "M002")]
    [InlineData("adam@", "M004")]
    [InlineData("000 001", "M001")]
    public async Task GetMembers_SearchTermMatchesMemberNoNameEmailOrMobile(string term, string expected) =>
        Assert.Equal(expected, await MemberNos(new QueryParameters { SearchTerm = term }));

    // Without a sort key the order is squad code, organization code, branch, member no: M001,M003,M004,M006,M002.
    [Theory]
    [InlineData("memberno", "002", "M002")]
    [InlineData("fullname", "SMITH", "M001")]
    [InlineData("bloodgroup", "o+", "M003")]
    [InlineData("email", "bob@", "M002")]
    [InlineData("mobileno", "003", "M003")]
    [InlineData("status", "inactive", "M002")]
    [InlineData("datejoined.from", "2021-01-01", "M003,M004,M006")]
    [InlineData("datejoined.to", "2020-01-15", "M001,M002")]
    [InlineData("ismailingenabled", "True", "M004")]
    [InlineData("membershiptype.name", "jun", "M004")]
    [InlineData("squadlocation.branchname", "harb", "M002")]
    [InlineData("squadlocation.organization.name", "lake", "M002")]
    [InlineData("squadlocation.organization.code", "riv", "M001,M003,M004,M006")]
    [InlineData("squadlocation.squad.name", "north", "M001,M003,M004,M006")]
    [InlineData("squadlocation.squad.code", "s", "M002")]
    [InlineData("paymenttransactions.status", "failed", "M001")]
    [InlineData("expirydate.from", "2000-01-01", "M001,M003,M006,M002")]
    [InlineData("expirydate.to", "2000-01-01", "")]
    [InlineData("renewalstatus", "SoonToExpire", "M001,M003")]
    [InlineData("renewalstatus", "forrenewal", "M003")]
    [InlineData("renewalstatus", "Renewed", "M002")]
    [InlineData("renewalstatus", "None", "M004")]
    [InlineData("renewalstatus", "renewed,foo", "M002")]
    [InlineData("renewalstatus", "foo,bar", "M001,M003,M004,M006,M002")]
    [InlineData("bloodgroup", "", "M001,M003,M004,M006,M002")]
    [InlineData("datejoined.from", "not a date", "M001,M003,M004,M006,M002")]
    [InlineData("nosuchfield", "x", "M001,M003,M004,M006,M002")]
    public async Task GetMembers_FilterKeepsMatchingMembersAndIgnoresWhatItCannotUse(string key, string value, string expected) =>
        Assert.Equal(expected, await MemberNos(new QueryParameters { Filters = { [key] = value } }));

    // Status and organization name have ties, so only the members before the first tie are fixed.
    [Theory]
    [InlineData("memberno", true, "M006,M004,M003,M002,M001")]
    [InlineData("fullname", false, "M004,M001,M002,M003,M006")]
    [InlineData("datejoined", false, "M002,M001,M003,M004,M006")]
    [InlineData("status", true, "M003,M002,")]
    [InlineData("squadlocation.organization.name", false, "M002,")]
    public async Task GetMembers_SortsByTheRequestedKey(string sortBy, bool descending, string expectedStart) =>
        Assert.StartsWith(expectedStart, await MemberNos(new QueryParameters { SortBy = sortBy, SortDescending = descending }) + ",");

    [Fact]
    public async Task GetMembersPaged_CountsTheWholeFilteredSetAndReturnsTheRequestedPage()
    {
        // Adam is Junior and Eve is deleted, leaving M001,M003,M006,M002. Page 2 of size 2 skips
        // two, giving M006,M002, while TotalCount stays 4.
        var parameters = new QueryParameters { Filters = { ["membershiptype.name"] = "regular" }, Page = 2, PageSize = 2 };

        var page = await Members.GetMembersPagedAsync(parameters);

        Assert.Equal(4, page.TotalCount);
        Assert.Equal(["M006", "M002"], page.Items.Select(m => m.MemberNo));
    }

    [Fact]
    public async Task GetMemberById_LoadsEverythingAboutTheMemberWithAllPayments()
    {
        // The id is read straight from the context, not through the repository.
        var id = await Db.Members.Where(m => m.MemberNo == "M001").Select(m => m.Id).SingleAsync();

        var member = await Members.GetMemberByIdAsync(id);

        Assert.Equal("Regular", member!.MembershipType.Name);
        Assert.Equal(("Main", "North", "River Club"),
            (member.SquadLocation.BranchName, member.SquadLocation.Squad.Name, member.SquadLocation.Organization.Name));
        // Sorted before comparing, so the order in which payments load does not matter.
        Assert.Equal([PaymentStatus.Successful, PaymentStatus.Failed], member.PaymentTransactions.Select(p => p.Status).Order());
        Assert.All(member.PaymentTransactions, p => Assert.Equal("admin", p.ProcessedBy!.UserName));
        Assert.Equal(PaymentStatus.Failed, Assert.Single(member.Renewals).PaymentTransaction.Status);
        Assert.Equal(("admin", "clerk"), (member.CreatedBy!.UserName, member.UpdatedBy!.UserName));
    }

    [Fact]
    public async Task GetMembers_LoadsOnlySuccessfulPayments()
    {
        // Alice has one successful and one failed payment, but the list query loads only the
        // successful one.
        var member = await Members.GetMembersAsync(new QueryParameters { Filters = { ["memberno"] = "M001" } }).SingleAsync();

        Assert.Equal(PaymentStatus.Successful, Assert.Single(member.PaymentTransactions).Status);
    }

    [Fact]
    public async Task SoftDeletedMember_IsLeftOutOfTheListButFoundById()
    {
        var id = await Db.Members.Where(m => m.MemberNo == "M005").Select(m => m.Id).SingleAsync();

        // Eve, M005, has DeletedAt set, so the search joins to an empty string.
        Assert.Empty(await MemberNos(new QueryParameters { SearchTerm = "M005" }));
        Assert.Equal("Eve Gone", (await Members.GetMemberByIdAsync(id))!.FullName);
    }
}
