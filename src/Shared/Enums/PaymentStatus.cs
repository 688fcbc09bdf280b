/*
 * Payment states. Pending is zero, the default for a new transaction.
 */
namespace MembershipPortal.Shared.Enums;

public enum PaymentStatus
{
    Pending,
    Successful,
    Failed
}
