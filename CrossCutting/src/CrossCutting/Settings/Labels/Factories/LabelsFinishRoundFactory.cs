/*
 * Picks the finish-round label set for a LanguageEnum through a switch expression and builds a new
 * instance on every call.
 */
using CrossCutting.Settings.Labels.English;
using CrossCutting.Settings.Labels.Portuguese;
using CrossCutting.Settings.Labels.Spanish;

namespace CrossCutting.Settings.Labels.Interfaces;

public class LabelsFinishRoundFactory
{
    public static ILabelsFinishRound Get(LanguageEnum language)
    {
        // Values outside the three cases, including undefined casts, fall back to Portuguese.
        return language switch
        {
            LanguageEnum.English => new LabelsFinishRoundEnglish(),
            LanguageEnum.Portuguese => new LabelsFinishRoundPortuguese(),
            LanguageEnum.Spanish => new LabelsFinishRoundSpanish(),
            _ => new LabelsFinishRoundPortuguese(),
        };
    }
}
