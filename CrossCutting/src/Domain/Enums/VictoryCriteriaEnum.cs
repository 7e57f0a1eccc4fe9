/*
 * A match is decided by points or by rounds; the default value 0 matches neither member.
 */
namespace Domain.Enums;

public enum VictoryCriteriaEnum
{
    Points = 1,
    Rounds = 2
}
