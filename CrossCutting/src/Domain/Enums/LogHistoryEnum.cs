/*
 * Logged event kinds, explicitly numbered 1 to 14. The default value 0 names no member, and the
 * explicit numbers stay fixed even if members are reordered.
 */
namespace Domain.Enums;

public enum LogHistoryEnum
{
    RoundStarted = 1,
    RoundPaused = 2,
    RoundRunning = 3,
    RoundKyeShiTime = 4,
    MatchRestTime = 5,
    Joystick = 6,
    Hardware = 7,
    AddScoreboard = 8,
    RemoveScoreboard = 9,
    HardwareDisconnected = 10,
    EndRound = 11,
    EndMatch = 12,
    RoundWinner = 13,
    MatchWinner = 14
}
