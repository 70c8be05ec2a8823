/*
 * Contract for sending a text message to a mobile number and reporting the outcome as
 * SmsSendResult.
 */
using System.Threading;
using System.Threading.Tasks;

namespace AirportWifi.Application.Interfaces
{
    public interface ISmsProvider
    {
        Task<SmsSendResult> SendAsync(string mobileNumber, string message, CancellationToken cancellationToken = default);
    }
}
