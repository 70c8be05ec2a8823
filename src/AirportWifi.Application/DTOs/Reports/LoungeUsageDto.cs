namespace AirportWifi.Application.DTOs.Reports;

/// <summary>
/// Per-lounge snapshot: name, optional terminal and capacity, total versus online access points,
/// and the active flag.
/// </summary>
public class LoungeUsageDto
{
    public string LoungeName { get; set; }
    public string? Terminal { get; set; }
    public int TotalAccessPoints { get; set; }
    public int OnlineAccessPoints { get; set; }
    public int? Capacity { get; set; }
    public bool IsActive { get; set; }
}
