using MembershipPortal.Example;
using MembershipPortal.Infrastructure;
using MembershipPortal.Infrastructure.Persistence;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

namespace MembershipPortal.Tests;

/// <summary>
/// A database of one test class's own on the PostgreSQL server of SampleData.ConnectionString,
/// made from the model, filled with the sample data and dropped afterwards.
/// </summary>
public sealed class DatabaseFixture : IAsyncLifetime
{
    public ServiceProvider Provider { get; } = new ServiceCollection().AddLogging().AddInfrastructure(
        new NpgsqlConnectionStringBuilder(SampleData.ConnectionString) { Database = "membership_portal_test_" + Guid.NewGuid().ToString("N") }
            .ConnectionString).BuildServiceProvider();

    public async Task InitializeAsync()
    {
        await using var scope = Provider.CreateAsyncScope();
        var db = scope.ServiceProvider.GetRequiredService<MembershipPortalDbContext>();
        await db.Database.EnsureCreatedAsync();
        await SampleData.SeedAsync(db);
    }

    public async Task DisposeAsync()
    {
        await using (var scope = Provider.CreateAsyncScope())
        {
            await scope.ServiceProvider.GetRequiredService<MembershipPortalDbContext>().Database.EnsureDeletedAsync();
        }
        await Provider.DisposeAsync();
    }
}

/// <summary>Each test gets a scope of its own, as one request would.</summary>
public abstract class DatabaseTest(DatabaseFixture fixture) : IClassFixture<DatabaseFixture>, IDisposable
{
    readonly IServiceScope _scope = fixture.Provider.CreateScope();

    protected T Get<T>() where T : notnull => _scope.ServiceProvider.GetRequiredService<T>();

    protected MembershipPortalDbContext Db => Get<MembershipPortalDbContext>();

    public void Dispose() => _scope.Dispose();
}
