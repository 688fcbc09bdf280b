namespace MembershipPortal.Domain.Entities;

/// <summary>A member's renewal to a new expiry date, settled by its payment.</summary>
public class Renewal
{
    public int Id { get; set; }
    public Guid MemberId { get; set; }
    public DateTime NewExpiryDate { get; set; }
    public int PaymentTransactionId { get; set; }
    public PaymentTransaction PaymentTransaction { get; set; } = null!;
}
