/*
 * English winner texts, returned by LabelsWinnerFactory for English.
 */
namespace CrossCutting.Settings.Labels.English;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsWinnerEnglish : ILabelsWinner
{
    public string Vitory => "Vitory";
    public string Winner => "WINNER";
}
