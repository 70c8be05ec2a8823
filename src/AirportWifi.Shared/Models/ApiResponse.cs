namespace AirportWifi.Shared.Models;

/// <summary>
/// Envelope of every API answer: Success with Data, or a failure Message.
/// </summary>
public class ApiResponse<T>
{
    public bool Success { get; set; }
    public string? Message { get; set; }
    public T? Data { get; set; }

    public static ApiResponse<T> Ok(T data, string? message = null) => new() { Success = true, Data = data, Message = message };

    public static ApiResponse<T> Fail(string message) => new() { Success = false, Message = message };
}
