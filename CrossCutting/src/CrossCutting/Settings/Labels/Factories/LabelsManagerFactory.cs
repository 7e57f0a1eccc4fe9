/*
 * Returns a fresh ILabelsManager for the given language; after a language change, callers must
 * call Get again, since instances never change.
 */
using CrossCutting.Settings.Labels.English;
using CrossCutting.Settings.Labels.Portuguese;
using CrossCutting.Settings.Labels.Spanish;

namespace CrossCutting.Settings.Labels.Interfaces;

public class LabelsManagerFactory
{
    public static ILabelsManager Get(LanguageEnum language)
    {
        // Unmatched values default to Portuguese, not English.
        return language switch
        {
            LanguageEnum.English => new LabelsManagerEnglish(),
            LanguageEnum.Portuguese => new LabelsManagerPortuguese(),
            LanguageEnum.Spanish => new LabelsManagerSpanish(),
            _ => new LabelsManagerPortuguese(),
        };
    }
}
