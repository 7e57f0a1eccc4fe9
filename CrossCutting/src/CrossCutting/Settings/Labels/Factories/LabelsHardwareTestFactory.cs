/*
 * Chooses the hardware-test label set for a language. English, Portuguese and Spanish map
 * directly, and each call allocates a fresh object.
 */
using CrossCutting.Settings.Labels.English;
using CrossCutting.Settings.Labels.Portuguese;
using CrossCutting.Settings.Labels.Spanish;

namespace CrossCutting.Settings.Labels.Interfaces;

public class LabelsHardwareTestFactory
{
    public static ILabelsHardwareTest Get(LanguageEnum language)
    {
        // Every other enum value gets the Portuguese texts rather than an exception.
        return language switch
        {
            LanguageEnum.English => new LabelsHardwareTestEnglish(),
            LanguageEnum.Portuguese => new LabelsHardwareTestPortuguese(),
            LanguageEnum.Spanish => new LabelsHardwareTestSpanish(),
            _ => new LabelsHardwareTestPortuguese(),
        };
    }
}
