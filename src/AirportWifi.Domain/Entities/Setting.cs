/*
 * A named setting kept as a database row, with its value always held as text plus an optional
 * category and description.
 */
using AirportWifi.Domain.Common;

namespace AirportWifi.Domain.Entities;

public class Setting : BaseEntity
{
    public string Key { get; set; } = null!;
    public string Value { get; set; } = null!;
    public string? Category { get; set; }
    public string? Description { get; set; }
}
