/*
 * Scoring kinds. GamJeom sits apart from 1 to 6, and the default value 0 names none of them.
 */
namespace Domain.Enums;

public enum HitEnum
{
    Hit = 1,
    Punch = 2,
    Body = 3,
    BodyTech = 4,
    Head = 5,
    HeadTech = 6,
    GamJeom = 99
}
