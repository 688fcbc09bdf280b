/*
 * Club member with contact details, status and membership dates. A set DeletedAt marks a soft
 * delete: the repository leaves such members out of lists but still finds them by id. The id and
 * navigation pairs link the member to its membership type, its squad location and the users who
 * created and last updated it. Payments and renewals hang off it as collections.
 */
using MembershipPortal.Domain.Entities.Auth;
using MembershipPortal.Shared.Enums;

namespace MembershipPortal.Domain.Entities;

public class Member
{
    public Guid Id { get; set; }
    public string MemberNo { get; set; } = string.Empty;
    public string FullName { get; set; } = string.Empty;
    public string? BloodGroup { get; set; }
    public string Email { get; set; } = string.Empty;
    public string MobileNo { get; set; } = string.Empty;
    public MemberStatus Status { get; set; }
    public DateTime DateJoined { get; set; }
    /// <summary>
    /// Null means no expiry. The tests show that member under renewal status None.
    /// </summary>
    public DateTime? ExpiryDate { get; set; }
    public bool IsMailingEnabled { get; set; }
    public DateTime? DeletedAt { get; set; }

    public int MembershipTypeId { get; set; }
    public MembershipType MembershipType { get; set; } = null!;
    public int SquadLocationId { get; set; }
    public SquadLocation SquadLocation { get; set; } = null!;
    public string? CreatedById { get; set; }
    public ApplicationUser? CreatedBy { get; set; }
    public string? UpdatedById { get; set; }
    public ApplicationUser? UpdatedBy { get; set; }

    public ICollection<PaymentTransaction> PaymentTransactions { get; set; } = new List<PaymentTransaction>();
    public ICollection<Renewal> Renewals { get; set; } = new List<Renewal>();
}
