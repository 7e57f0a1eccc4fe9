/*
 * Maps a LanguageEnum to a fresh ILabelsWinner through a switch expression with one arm per
 * supported language.
 */
using CrossCutting.Settings.Labels.English;
using CrossCutting.Settings.Labels.Portuguese;
using CrossCutting.Settings.Labels.Spanish;

namespace CrossCutting.Settings.Labels.Interfaces;

public class LabelsWinnerFactory
{
    public static ILabelsWinner Get(LanguageEnum language)
    {
        // Unlisted or undefined enum values get the Portuguese winner texts.
        return language switch
        {
            LanguageEnum.English => new LabelsWinnerEnglish(),
            LanguageEnum.Portuguese => new LabelsWinnerPortuguese(),
            LanguageEnum.Spanish => new LabelsWinnerSpanish(),
            _ => new LabelsWinnerPortuguese(),
        };
    }
}
