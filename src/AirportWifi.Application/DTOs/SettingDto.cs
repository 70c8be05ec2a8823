namespace AirportWifi.Application.DTOs;

/// <summary>
/// One stored setting: a string key and value under a category, such as the Otp.* and Session.*
/// keys the services read.
/// </summary>
public class SettingDto
{
    public int Id { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public string Category { get; set; }
    public string? Description { get; set; }
}
