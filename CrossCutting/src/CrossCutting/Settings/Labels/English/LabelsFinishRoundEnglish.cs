/*
 * English captions for the finish-round labels, chosen by LabelsFinishRoundFactory for
 * LanguageEnum.English; each property returns the same fixed literal on every read.
 */
namespace CrossCutting.Settings.Labels.English;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsFinishRoundEnglish : ILabelsFinishRound
{
    public string Title => "Winner";
    public string Winner => "Select the Round Winner";
    public string Blue => "Blue";
    public string Red => "Red";
    public string Apply => "Apply";
    public string Match => "Match";
    public string Round => "Round";
    public string BlueGamJeom => "Blue Gam-Jeom";
    public string RedGamJeom => "Red Gam-Jeom";
    public string Points => "points";
}
