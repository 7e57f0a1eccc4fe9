/*
 * English status texts for the score display, returned by LabelsScoreFactory for English.
 */
namespace CrossCutting.Settings.Labels.English;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsScoreEnglish : ILabelsScore
{
    public string Timeout => "Timeout";
    public string RestTime => "Rest Time";
    public string NotInitialized => "Not Initialized";
    public string Finished => "Finished Match";
}
