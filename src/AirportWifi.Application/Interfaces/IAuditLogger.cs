/*
 * Contract for recording an audited action on an entity, optionally with its values before and
 * after the change.
 */
using System.Threading;
using System.Threading.Tasks;

namespace AirportWifi.Application.Interfaces
{
    public interface IAuditLogger
    {
        Task LogAsync(string action, string entityName, string entityId, object? oldValues = null, object? newValues = null, CancellationToken cancellationToken = default);
    }
}
