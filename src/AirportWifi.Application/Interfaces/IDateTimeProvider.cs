/*
 * Supplies the current UTC time as an injectable dependency.
 */
using System;

namespace AirportWifi.Application.Interfaces
{
    public interface IDateTimeProvider
    {
        DateTime UtcNow { get; }
    }
}
