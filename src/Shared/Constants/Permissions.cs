namespace MembershipPortal.Shared.Constants;

/// <summary>
/// The permissions that policies and "permission" claims are named after.
/// </summary>
public static class Permissions
{
    public const string ViewMembers = "Permissions.Members.View";
    public const string ViewSquadLocations = "Permissions.SquadLocations.View";

    /// <summary>Every permission, as (name, description) pairs.</summary>
    public static List<(string, string)> GetAllPermissions() =>
    [
        (ViewMembers, "View members"),
        (ViewSquadLocations, "View squad locations")
    ];
}
