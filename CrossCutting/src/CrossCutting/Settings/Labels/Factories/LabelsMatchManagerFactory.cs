/*
 * Maps a LanguageEnum to a new ILabelsMatchManager through a switch expression, one case per
 * supported language.
 */
using CrossCutting.Settings.Labels.English;
using CrossCutting.Settings.Labels.Portuguese;
using CrossCutting.Settings.Labels.Spanish;

namespace CrossCutting.Settings.Labels.Interfaces;

public class LabelsMatchManagerFactory
{
    public static ILabelsMatchManager Get(LanguageEnum language)
    {
        // Any value without its own arm, such as an undefined cast integer, falls back to the
        // Portuguese texts.
        return language switch
        {
            LanguageEnum.English => new LabelsMatchManagerEnglish(),
            LanguageEnum.Portuguese => new LabelsMatchManagerPortuguese(),
            LanguageEnum.Spanish => new LabelsMatchManagerSpanish(),
            _ => new LabelsMatchManagerPortuguese(),
        };
    }
}
