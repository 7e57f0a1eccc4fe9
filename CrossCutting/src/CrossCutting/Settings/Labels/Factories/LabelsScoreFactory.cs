/*
 * Builds the score-display label set for a language, allocating a new instance on each call.
 */
using CrossCutting.Settings.Labels.English;
using CrossCutting.Settings.Labels.Portuguese;
using CrossCutting.Settings.Labels.Spanish;

namespace CrossCutting.Settings.Labels.Interfaces;

public class LabelsScoreFactory
{
    public static ILabelsScore Get(LanguageEnum language)
    {
        // The discard arm sends every unlisted LanguageEnum value to Portuguese, so Get never
        // returns null.
        return language switch
        {
            LanguageEnum.English => new LabelsScoreEnglish(),
            LanguageEnum.Portuguese => new LabelsScorePortuguese(),
            LanguageEnum.Spanish => new LabelsScoreSpanish(),
            _ => new LabelsScorePortuguese(),
        };
    }
}
