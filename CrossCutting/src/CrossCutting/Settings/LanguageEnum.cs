/*
 * Three languages with explicit numeric values, so stored numbers stay stable if members are
 * reordered.
 */
namespace CrossCutting.Settings;

public enum LanguageEnum
{
    Portuguese = 0,
    English = 1,
    Spanish = 2
}
