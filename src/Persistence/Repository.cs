namespace MembershipPortal.Infrastructure.Persistence;

/// <summary>
/// Generic base of the repositories. Only its constructor is part of this layer: the member
/// repository keeps its own reference to the context and runs its own queries.
/// </summary>
public class Repository<TEntity, TKey> where TEntity : class
{
    public Repository(MembershipPortalDbContext context)
    {
    }
}
