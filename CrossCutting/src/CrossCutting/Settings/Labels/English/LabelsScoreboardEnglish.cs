/*
 * English scoreboard captions from LabelsScoreboardFactory; the corner names and Apply are
 * uppercase, while the scoring categories are title case.
 */
namespace CrossCutting.Settings.Labels.English;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsScoreboardEnglish : ILabelsScoreboard
{
    public string Blue => "BLUE";
    public string Red => "RED";
    public string Head => "Head";
    public string HeadTech => "Head Tech.";
    public string Body => "Body";
    public string BodyTech => "Body Tech.";
    public string Punch => "Punch";
    public string Apply => "APPLY";
}
