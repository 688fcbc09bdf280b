/*
 * Runs the infrastructure end to end against the database named by SampleData.ConnectionString,
 * printing numbered result lines. It builds one provider and one async scope, and everything below
 * is resolved from that scope, so the repository, the services and db share one context. After the
 * schema and data are in place, it queries members, then lists squad locations. Last, for each
 * user, it replays what a host does at sign-in: it gets the permission claims, transforms the
 * principal, and checks each permission policy.
 */
using System.Security.Claims;
using MembershipPortal.Application.Interfaces;
using MembershipPortal.Application.Interfaces.Auth;
using MembershipPortal.Application.Interfaces.Persistence;
using MembershipPortal.Domain.Common.Models;
using MembershipPortal.Domain.Entities;
using MembershipPortal.Example;
using MembershipPortal.Infrastructure;
using MembershipPortal.Infrastructure.Persistence;
using MembershipPortal.Shared.Constants;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

await using var provider = new ServiceCollection().AddLogging().AddInfrastructure(SampleData.ConnectionString).BuildServiceProvider();
await using var scope = provider.CreateAsyncScope();
var services = scope.ServiceProvider;
var db = services.GetRequiredService<MembershipPortalDbContext>();
await db.Database.EnsureCreatedAsync();
// If any member row exists, seeding is skipped, so running again against the same database does
// not add the sample rows a second time.
if (!await db.Members.AnyAsync()) await SampleData.SeedAsync(db);

var members = services.GetRequiredService<IMemberRepository>();
var north = await db.Set<Squad>().SingleAsync(s => s.Code == "N");
var found = await members.GetMembersAsync(new QueryParameters
{
    SearchTerm = "EXAMPLE.ORG",
    Filters = { ["renewalstatus"] = "SoonToExpire", ["datejoined.from"] = "2020-01-01" },
    SortBy = "fullname",
    SortDescending = true
}, north.Id).ToListAsync();
Console.WriteLine("1. North members soon to expire: " + string.Join(", ", found.Select(m => m.FullName)));

// Page 2 with size 2 skips 2 rows. The five undeleted members in default order are
// M001,M003,M004,M006,M002, so this page holds M004,M006 and TotalCount is 5, a count of members,
// not pages.
var page = await members.GetMembersPagedAsync(new QueryParameters { Page = 2, PageSize = 2 });
Console.WriteLine($"2. Page {page.Page} of {page.TotalCount} members: " + string.Join(", ", page.Items.Select(m => m.MemberNo)));

// The list query loads only successful payments, so the member is loaded again by id to get all of
// them. With the descending name sort, the last of Carol White and Alice Smith is Alice.
var alice = await members.GetMemberByIdAsync(found.Last().Id);
Console.WriteLine($"3. {alice!.FullName}: {alice.MembershipType.Name}, {alice.SquadLocation.Squad.Name} - "
    + $"{alice.SquadLocation.Organization.Name} - {alice.SquadLocation.BranchName}, payments "
    + string.Join(", ", alice.PaymentTransactions.Select(p => $"{p.Status} by {p.ProcessedBy?.UserName}"))
    + $", {alice.Renewals.Count} renewals, created by {alice.CreatedBy?.UserName}, updated by {alice.UpdatedBy?.UserName}");

var locations = services.GetRequiredService<ISquadLocationService>();
Console.WriteLine("4. Active locations: " + string.Join("; ", (await locations.GetSquadLocationsAsync()).Select(l => l.DisplayName)));
var river = await db.Set<Organization>().SingleAsync(o => o.Code == "RIV");
// The padded search is trimmed and matched without case. River Club's only active location is
// Main.
var riverLocations = await locations.GetOrganizationSquadLocationsAsync(river.Id, " main ");
Console.WriteLine("5. River Club locations matching 'main': " + string.Join("; ", riverLocations.Select(l => l.DisplayName)));

// The host's part at sign-in: a principal carrying the user's id goes through the claims
// transformation, then policies are checked against it.
var permissions = services.GetRequiredService<IUserPermissionService>();
var transformation = services.GetRequiredService<IClaimsTransformation>();
var authorization = services.GetRequiredService<IAuthorizationService>();
foreach (var user in await db.Users.OrderBy(u => u.UserName).ToListAsync())
{
    // Built afresh for each call, so the two calls below never share one principal object. The
    // non-null authentication type makes the identity authenticated.
    ClaimsPrincipal SignedIn() => new(new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, user.Id)], "Example"));
    var claims = await permissions.GetUserPermissionClaimsAsync(SignedIn());
    Console.WriteLine($"6. {user.UserName} has: " + string.Join(", ", claims.Select(c => c.Value)));
    var principal = await transformation.TransformAsync(SignedIn());
    Console.WriteLine($"7. {user.UserName}'s principal carries {principal.FindAll("permission").Count()} permission claims");
    // Each permission name is also a policy name registered by AddInfrastructure, so
    // AuthorizeAsync finds it by that string.
    foreach (var (permission, _) in Permissions.GetAllPermissions())
    {
        var result = await authorization.AuthorizeAsync(principal, permission);
        Console.WriteLine($"8. {user.UserName} {(result.Succeeded ? "passes" : "fails")} {permission}");
    }
}
