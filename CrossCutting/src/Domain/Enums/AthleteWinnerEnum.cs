/*
 * Outcome side. None is 0, so an unset value reads as no winner.
 */
namespace Domain.Enums;

public enum AthleteWinnerEnum
{
    None,
    Blue,
    Red
}
