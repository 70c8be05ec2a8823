namespace AirportWifi.Shared.Exceptions;

/// <summary>
/// A sign-in that was refused; the API answers it with 401 and the message.
/// </summary>
public class AuthenticationFailedException : Exception
{
    public AuthenticationFailedException(string message) : base(message)
    {
    }
}
