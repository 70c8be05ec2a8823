/*
 * Generic EF Core data access over the entity set of any type, served through the open IRepository
 * registration. Reads go straight to the database. Adds, updates and removals are only tracked
 * until SaveChangesAsync writes them.
 */
using System.Linq.Expressions;
using AirportWifi.Domain.Interfaces;
using AirportWifi.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace AirportWifi.Infrastructure.Repositories;

/// <summary>
/// All repositories of a request share its one DbContext, so a save through any of them saves
/// what the others added.
/// </summary>
public class Repository<T> : IRepository<T> where T : class
{
    private readonly AirportWifiDbContext _db;

    public Repository(AirportWifiDbContext db)
    {
        _db = db;
    }

    /// <summary>
    /// FindAsync returns an already tracked entity without a query and yields null when no row has
    /// the key.
    /// </summary>
    public async Task<T?> GetByIdAsync(int id, CancellationToken cancellationToken = default) =>
        await _db.Set<T>().FindAsync(new object[] { id }, cancellationToken);

    /// <summary>
    /// A null predicate lists every row of the set.
    /// </summary>
    public async Task<IReadOnlyList<T>> ListAsync(Expression<Func<T, bool>>? predicate = null, CancellationToken cancellationToken = default) =>
        await (predicate is null ? _db.Set<T>() : _db.Set<T>().Where(predicate)).ToListAsync(cancellationToken);

    public async Task<T> AddAsync(T entity, CancellationToken cancellationToken = default)
    {
        await _db.Set<T>().AddAsync(entity, cancellationToken);
        return entity;
    }

    public void Update(T entity) => _db.Set<T>().Update(entity);

    public void Remove(T entity) => _db.Set<T>().Remove(entity);

    public Task<int> SaveChangesAsync(CancellationToken cancellationToken = default) => _db.SaveChangesAsync(cancellationToken);
}
