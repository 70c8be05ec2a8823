/*
 * Result of IBoardingPassService.VerifyAsync: the granted session's id and its expiry time.
 */
using System;

namespace AirportWifi.Application.DTOs.BoardingPass
{
    public class BoardingPassVerifiedResponseDto
    {
        public int SessionId { get; set; }
        public DateTime ExpiresAt { get; set; }
    }
}
