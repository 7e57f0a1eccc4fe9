/*
 * Implicit values 0 to 6 follow declaration order, and NotInitialized is the default.
 */
namespace Domain.Enums;

public enum MatchStatusEnum
{
    NotInitialized,
    RestTime,
    Paused,
    Running,
    KyeShiTime,
    Finished,
    ReadyToStart
}
