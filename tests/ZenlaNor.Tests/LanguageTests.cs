/*
 * For each language, checks that every window's label object has a type whose name ends with the
 * language's enum name, and checks one label's text.
 */
using CrossCutting.Settings;

namespace ZenlaNor.Tests;

public class LanguageTests
{
    [Theory]
    [InlineData(LanguageEnum.Portuguese)]
    [InlineData(LanguageEnum.English)]
    [InlineData(LanguageEnum.Spanish)]
    public void EachWindowGetsItsLabelsInTheChosenLanguage(LanguageEnum language)
    {
        Language labels = Language.GetInstance(language);

        object[] windows =
        {
            labels.GetLabelsFinishRound, labels.GetLabelsHardwareTest, labels.GetLabelsManager, labels.GetLabelsMatchManager,
            labels.GetLabelsScore, labels.GetLabelsScoreboard, labels.GetLabelsSettings, labels.GetLabelsWinner
        };

        Assert.All(windows, w => Assert.EndsWith(language.ToString(), w.GetType().Name));
        // Portuguese and Spanish share the text "Iniciar Round"; only English differs.
        Assert.Equal(language == LanguageEnum.English ? "Start Round" : "Iniciar Round", labels.GetLabelsManager.StartRound);
    }
}
