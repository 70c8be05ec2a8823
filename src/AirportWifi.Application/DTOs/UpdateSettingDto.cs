namespace AirportWifi.Application.DTOs;

/// <summary>
/// Input carrying only the new string value for a setting.
/// </summary>
public class UpdateSettingDto
{
    public string Value { get; set; }
}
