using MembershipPortal.Domain.Entities;
using MembershipPortal.Domain.Entities.Auth;
using MembershipPortal.Infrastructure.Persistence;
using MembershipPortal.Shared.Constants;
using MembershipPortal.Shared.Enums;

namespace MembershipPortal.Example;

/// <summary>
/// A little sample data, dated from today: members in each renewal state, active and inactive
/// squads, organizations and locations, and three users (admin, clerk with one permission, guest
/// with no role). The tests run on it too.
/// </summary>
public static class SampleData
{
    public static string ConnectionString => Environment.GetEnvironmentVariable("MEMBERSHIP_PORTAL_DB")
        ?? "Host=localhost;Username=postgres;Password=postgres;Database=membership_portal";

    public static async Task SeedAsync(MembershipPortalDbContext db)
    {
        var today = DateTime.Today;
        var admin = new ApplicationUser { UserName = "admin" };
        var clerk = new ApplicationUser { UserName = "clerk" };
        admin.UserRoles.Add(new ApplicationUserRole { Role = new ApplicationRole { Name = "Admin" } });
        var viewSquadLocations = new Permission { Name = Permissions.ViewSquadLocations };
        clerk.UserRoles.Add(new ApplicationUserRole
        {
            Role = new ApplicationRole { Name = "Clerk", RolePermissions = { new RolePermission { Permission = viewSquadLocations } } }
        });
        db.AddRange(admin, clerk, new ApplicationUser { UserName = "guest" }, new Permission { Name = Permissions.ViewMembers });

        Squad north = new() { Code = "N", Name = "North", IsActive = true }, south = new() { Code = "S", Name = "South", IsActive = true },
            west = new() { Code = "W", Name = "West" };
        Organization river = new() { Code = "RIV", Name = "River Club", IsActive = true },
            lake = new() { Code = "LAK", Name = "Lake Club", IsActive = true }, old = new() { Code = "OLD", Name = "Old Club" };
        // Inserted out of order, so that only the sort puts North first. Annex, Field and Closed
        // are left out of the lists: inactive organization, inactive squad, deleted.
        var harbour = new SquadLocation { Squad = south, Organization = lake, BranchName = "Harbour" };
        var main = new SquadLocation { Squad = north, Organization = river, BranchName = "Main" };
        db.SquadLocations.AddRange(harbour, main,
            new SquadLocation { Squad = north, Organization = old, BranchName = "Annex" },
            new SquadLocation { Squad = west, Organization = river, BranchName = "Field" },
            new SquadLocation { Squad = south, Organization = river, BranchName = "Closed", DeletedAt = today });

        var regular = new MembershipType { Name = "Regular" };
        Member New(string no, string name, SquadLocation location, DateTime joined, DateTime? expiry) => new()
        {
            MemberNo = no, FullName = name, Email = $"{name.Split(' ')[0].ToLower()}@example.org", MobileNo = "0400 000 " + no[1..],
            MembershipType = regular, SquadLocation = location, DateJoined = joined, ExpiryDate = expiry, CreatedBy = admin, UpdatedBy = clerk
        };
        PaymentTransaction Pay(PaymentStatus status) => new() { Status = status, ProcessedBy = admin };
        Renewal Renew(PaymentTransaction payment, DateTime newExpiry) => new() { PaymentTransaction = payment, NewExpiryDate = newExpiry };

        // Alice expires soon and her renewal payment failed; Bob renewed; Carol's renewal waits on
        // its payment; Adam has no expiry date; Dana's renewal to a later date waits on its payment.
        var alice = New("M001", "Alice Smith", main, new DateTime(2020, 1, 15), today.AddDays(10));
        alice.PaymentTransactions = [Pay(PaymentStatus.Successful), Pay(PaymentStatus.Failed)];
        alice.Renewals = [Renew(alice.PaymentTransactions.Last(), today.AddDays(375))];
        var bob = New("M002", "Bob Jones", harbour, new DateTime(2018, 6, 1), today.AddDays(100));
        bob.Status = MemberStatus.Inactive;
        bob.PaymentTransactions = [Pay(PaymentStatus.Successful)];
        bob.Renewals = [Renew(bob.PaymentTransactions.First(), today.AddDays(100))];
        var carol = New("M003", "Carol White", main, new DateTime(2022, 3, 10), today.AddDays(5));
        carol.Status = MemberStatus.Suspended;
        carol.BloodGroup = "O+";
        carol.PaymentTransactions = [Pay(PaymentStatus.Pending)];
        carol.Renewals = [Renew(carol.PaymentTransactions.First(), today.AddDays(5))];
        var adam = New("M004", "Adam Brown", main, new DateTime(2023, 9, 20), null);
        adam.MembershipType = new MembershipType { Name = "Junior" };
        adam.IsMailingEnabled = true;
        var dana = New("M006", "Dana Green", main, new DateTime(2024, 1, 5), today.AddDays(200));
        dana.PaymentTransactions = [Pay(PaymentStatus.Pending)];
        dana.Renewals = [Renew(dana.PaymentTransactions.First(), today.AddDays(565))];
        var eve = New("M005", "Eve Gone", main, new DateTime(2019, 2, 2), null);
        eve.DeletedAt = today;
        db.Members.AddRange(alice, bob, carol, adam, dana, eve);

        await db.SaveChangesAsync();
    }
}
