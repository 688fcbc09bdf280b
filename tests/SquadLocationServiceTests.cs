/*
 * Checks ISquadLocationService on the seeded locations, resolved from the test's own scope. The
 * tests cover which locations count as active, their order, the display name, trimmed
 * case-insensitive search and narrowing to one organization.
 */
using MembershipPortal.Application.Interfaces;
using MembershipPortal.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace MembershipPortal.Tests;

public class SquadLocationServiceTests(DatabaseFixture fixture) : DatabaseTest(fixture)
{
    ISquadLocationService Locations => Get<ISquadLocationService>();

    /// <summary>
    /// Looks up an organization's id by its code straight from the context.
    /// </summary>
    Task<int> OrganizationId(string code) => Db.Set<Organization>().Where(o => o.Code == code).Select(o => o.Id).SingleAsync();

    // Annex (inactive organization), Field (inactive squad) and Closed (deleted) are left out.
    [Fact]
    public async Task GetSquadLocations_ListsActiveLocationsInOrderWithDisplayName()
    {
        var locations = await Locations.GetSquadLocationsAsync();

        // North comes first, although Harbour was inserted before Main.
        Assert.Equal(["North - River Club - Main", "South - Lake Club - Harbour"], locations.Select(l => l.DisplayName));
        Assert.Equal(("N", "RIV", "River Club"), (locations[0].SquadCode, locations[0].OrganizationCode, locations[0].OrganizationName));
    }

    [Fact]
    public async Task GetSquadLocations_TrimsTheSearchAndIgnoresCase() =>
        Assert.Equal("Harbour", Assert.Single(await Locations.GetSquadLocationsAsync("  HARB ")).BranchName);

    [Fact]
    public async Task GetOrganizationSquadLocations_ListsOnlyThatOrganizationsActiveLocations()
    {
        var river = await OrganizationId("RIV");

        Assert.Equal("North - River Club - Main", Assert.Single(await Locations.GetOrganizationSquadLocationsAsync(river)).DisplayName);
        // Field (inactive squad) and Closed (deleted) belong to River Club too, but are left out.
        Assert.Single(await Locations.GetOrganizationSquadLocationsAsync(river, " MAIN "));
    }

    [Fact]
    public async Task GetOrganizationSquadLocations_IsEmptyForAnInactiveOrUnknownOrganization()
    {
        Assert.Empty(await Locations.GetOrganizationSquadLocationsAsync(await OrganizationId("OLD")));
        // An id that matches no organization gives an empty list.
        Assert.Empty(await Locations.GetOrganizationSquadLocationsAsync(-1));
    }
}
