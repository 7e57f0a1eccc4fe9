/*
 * Returns a new ILabelsScoreboard for the chosen language using a switch expression over
 * LanguageEnum.
 */
using CrossCutting.Settings.Labels.English;
using CrossCutting.Settings.Labels.Portuguese;
using CrossCutting.Settings.Labels.Spanish;

namespace CrossCutting.Settings.Labels.Interfaces;

public class LabelsScoreboardFactory
{
    public static ILabelsScoreboard Get(LanguageEnum language)
    {
        // English, Portuguese and Spanish have explicit arms; everything else, including undefined
        // casts, yields Portuguese.
        return language switch
        {
            LanguageEnum.English => new LabelsScoreboardEnglish(),
            LanguageEnum.Portuguese => new LabelsScoreboardPortuguese(),
            LanguageEnum.Spanish => new LabelsScoreboardSpanish(),
            _ => new LabelsScoreboardPortuguese(),
        };
    }
}
