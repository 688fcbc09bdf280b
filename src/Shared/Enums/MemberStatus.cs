/*
 * Member states. Active is zero, the default for an unset Status.
 */
namespace MembershipPortal.Shared.Enums;

public enum MemberStatus
{
    Active,
    Inactive,
    Suspended
}
