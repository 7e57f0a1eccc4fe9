/*
 * Selects the settings label set for a language and creates a new instance each time Get runs.
 */
using CrossCutting.Settings.Labels.English;
using CrossCutting.Settings.Labels.Portuguese;
using CrossCutting.Settings.Labels.Spanish;

namespace CrossCutting.Settings.Labels.Interfaces;

public class LabelsSettingsFactory
{
    public static ILabelsSettings Get(LanguageEnum language)
    {
        // Languages without an arm fall back to Portuguese instead of throwing, so callers always
        // receive an object.
        return language switch
        {
            LanguageEnum.English => new LabelsSettingsEnglish(),
            LanguageEnum.Portuguese => new LabelsSettingsPortuguese(),
            LanguageEnum.Spanish => new LabelsSettingsSpanish(),
            _ => new LabelsSettingsPortuguese(),
        };
    }
}
