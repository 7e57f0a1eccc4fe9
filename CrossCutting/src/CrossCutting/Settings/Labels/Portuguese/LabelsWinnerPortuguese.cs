/*
 * Portuguese winner texts and LabelsWinnerFactory's default for unlisted languages.
 */
namespace CrossCutting.Settings.Labels.Portuguese;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsWinnerPortuguese : ILabelsWinner
{
    public string Vitory => "Vitória";
    public string Winner => "VENCEDOR";
}
