/*
 * Renewal states accepted by the renewalstatus member filter, matched without case.
 */
namespace MembershipPortal.Shared.Enums;

public enum RenewalStatus
{
    None,
    SoonToExpire,
    ForRenewal,
    Renewed
}
