/*
 * Generic repository contract that gets an entity by integer id, lists entities filtered by an
 * optional expression tree, adds, updates and removes them, and has a separate save call that
 * returns an int.
 */
using System.Linq.Expressions;

namespace AirportWifi.Domain.Interfaces;

public interface IRepository<T> where T : class
{
    Task<T?> GetByIdAsync(int id, CancellationToken cancellationToken = default);
    Task<IReadOnlyList<T>> ListAsync(Expression<Func<T, bool>>? predicate = null, CancellationToken cancellationToken = default);
    Task<T> AddAsync(T entity, CancellationToken cancellationToken = default);
    /// <summary>
    /// Update and Remove are synchronous and take no cancellation token, unlike the async members.
    /// </summary>
    void Update(T entity);
    void Remove(T entity);
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
}
