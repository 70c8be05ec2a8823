/*
 * Enums for sign-in method, OTP and session states, log outcome and RADIUS packet kinds; each one
 * starts at 1, so a default value of zero matches no named member.
 */
namespace AirportWifi.Domain.Enums;

public enum AuthMethod
{
    SmsOtp = 1,
    Passport = 2,
    BoardingPass = 3,
    AdminCredential = 4
}

public enum OtpStatus
{
    Pending = 1,
    Verified = 2,
    Expired = 3,
    Failed = 4
}

public enum SessionStatus
{
    Active = 1,
    Idle = 2,
    Expired = 3,
    Disconnected = 4,
    Terminated = 5
}

public enum LogResult
{
    Success = 1,
    Failure = 2
}

public enum RadiusPacketType
{
    AccessRequest = 1,
    AccessAccept = 2,
    AccessReject = 3,
    AccountingStart = 4,
    AccountingStop = 5,
    AccountingInterimUpdate = 6,
    DisconnectRequest = 7
}
