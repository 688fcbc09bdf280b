/*
 * One payment by a member, with its status and the user who processed it, when one is set.
 */
using MembershipPortal.Domain.Entities.Auth;
using MembershipPortal.Shared.Enums;

namespace MembershipPortal.Domain.Entities;

public class PaymentTransaction
{
    public int Id { get; set; }
    public Guid MemberId { get; set; }
    public PaymentStatus Status { get; set; }
    public string? ProcessedById { get; set; }
    public ApplicationUser? ProcessedBy { get; set; }
}
