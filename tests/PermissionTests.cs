/*
 * Checks the permission claims, the claims transformation and the permission policies against the
 * seeded users, resolved from the test's own scope. Each test builds a principal carrying only a
 * name-identifier claim, the way a host would after sign-in.
 */
using System.Security.Claims;
using MembershipPortal.Application.Interfaces.Auth;
using MembershipPortal.Shared.Constants;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;

namespace MembershipPortal.Tests;

public class PermissionTests(DatabaseFixture fixture) : DatabaseTest(fixture)
{
    async Task<ClaimsPrincipal> SignedIn(string userName, string? authenticationType = "Test")
    {
        // SingleOrDefaultAsync gives null for an unknown name, so "nobody" gets an id that matches
        // no user.
        var id = await Db.Users.Where(u => u.UserName == userName).Select(u => u.Id).SingleOrDefaultAsync() ?? "unknown";
        // A null authentication type leaves the identity unauthenticated.
        return new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, id)], authenticationType));
    }

    // admin's role grants nothing itself; guest has no role; nobody is not a user.
    [Theory]
    [InlineData("admin", $"{Permissions.ViewMembers},{Permissions.ViewSquadLocations}")]
    [InlineData("clerk", Permissions.ViewSquadLocations)]
    [InlineData("guest", "")]
    [InlineData("nobody", "")]
    public async Task GetUserPermissionClaims_GivesAdminEveryPermissionAndOthersTheirRoles(string userName, string expected)
    {
        var claims = await Get<IUserPermissionService>().GetUserPermissionClaimsAsync(await SignedIn(userName));

        Assert.All(claims, c => Assert.Equal("permission", c.Type));
        // Values are sorted and joined by commas, so an empty string means no claims at all.
        Assert.Equal(expected, string.Join(",", claims.Select(c => c.Value).Order()));
    }

    [Fact]
    public async Task ClaimsTransformation_AddsPermissionClaimsOnlyToAnAuthenticatedPrincipal()
    {
        var transformation = Get<IClaimsTransformation>();

        var signedIn = await transformation.TransformAsync(await SignedIn("clerk"));
        var anonymous = await transformation.TransformAsync(await SignedIn("clerk", authenticationType: null));

        Assert.True(signedIn.HasClaim("permission", Permissions.ViewSquadLocations));
        // The unauthenticated principal keeps its one identity, so the transformation added
        // nothing to it.
        Assert.Single(anonymous.Identities);
    }

    [Fact]
    public async Task PermissionPolicy_PassesWithTheClaimAndFailsWithoutIt()
    {
        var principal = await Get<IClaimsTransformation>().TransformAsync(await SignedIn("clerk"));
        var authorization = Get<IAuthorizationService>();

        Assert.True((await authorization.AuthorizeAsync(principal, Permissions.ViewSquadLocations)).Succeeded);
        // Clerk's role grants only ViewSquadLocations, so the ViewMembers policy fails.
        Assert.False((await authorization.AuthorizeAsync(principal, Permissions.ViewMembers)).Succeeded);
    }
}
