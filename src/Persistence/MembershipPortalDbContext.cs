/*
 * EF Core context combining Identity's tables, typed to the custom user, role and user-role
 * entities, with members and squad locations. Model building links users through their role rows
 * to roles and on to permissions. Conventions map every DateTime to a zone-less timestamp.
 */
using MembershipPortal.Domain.Entities;
using MembershipPortal.Domain.Entities.Auth;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace MembershipPortal.Infrastructure.Persistence;

public class MembershipPortalDbContext(DbContextOptions<MembershipPortalDbContext> options)
    : IdentityDbContext<ApplicationUser, ApplicationRole, string, IdentityUserClaim<string>,
        ApplicationUserRole, IdentityUserLogin<string>, IdentityRoleClaim<string>, IdentityUserToken<string>>(options)
{
    public DbSet<Member> Members => Set<Member>();
    public DbSet<SquadLocation> SquadLocations => Set<SquadLocation>();

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // Identity's own mapping must come first, because the relationships below refine entities
        // it has already configured.
        base.OnModelCreating(builder);

        // Binds the UserRoles navigation to the existing UserId key rather than a new shadow key.
        builder.Entity<ApplicationUser>()
            .HasMany(u => u.UserRoles).WithOne().HasForeignKey(ur => ur.UserId).IsRequired();
        builder.Entity<ApplicationUserRole>()
            .HasOne(ur => ur.Role).WithMany().HasForeignKey(ur => ur.RoleId).IsRequired();
        // A composite key, so a role can hold a given permission only once.
        builder.Entity<RolePermission>().HasKey(rp => new { rp.RoleId, rp.PermissionId });
        // RoleId on RolePermission is the foreign key to its role.
        builder.Entity<ApplicationRole>()
            .HasMany(r => r.RolePermissions).WithOne().HasForeignKey(rp => rp.RoleId);
    }

    /// <summary>
    /// Dates are stored without a time zone: the member filters compare them with dates parsed
    /// from text, and Npgsql writes only UTC values to "timestamp with time zone".
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Properties<DateTime>().HaveColumnType("timestamp without time zone");
    }
}
