// File: src/CrossCutting/Settings/Labels/English/LabelsManagerEnglish.cs
namespace CrossCutting.Settings.Labels.English;

using CrossCutting.Settings.Labels.Interfaces;

/// <summary>
/// Returned by LabelsManagerFactory for LanguageEnum.English. Every getter yields a constant
/// literal, so the texts never change at run time; switching language means fetching another
/// instance from the factory.
/// </summary>
public class LabelsManagerEnglish : ILabelsManager
{
    public string StartRound => "Start Round";
    public string Pause => "Pause / Continue";
    public string Timeout => "Timeout";
    public string KyeShi => "Kye-Shi";
    public string MatchLog => "Match Log";
    public string Scoreboard => "Scoreboard";
    public string EndMatch => "End Match";
    public string ExternalScreenOn => "External Screen - ON";
    public string ExternalScreenOff => "External Screen - OFF";
    public string MatchManager => "Match Manager";
    public string HardwareTest => "Hardware Test";
    public string Configuration => "Configuration";
    /// <summary>
    /// The member name comes from ILabelsManager and is shared with the Portuguese class; only the
    /// returned text is English.
    /// </summary>
    public string Potencia => "Power";
    public string CheckUpdates => "Updates";
    public string Confirm => "Confirm?";
    public string AddRedGamJeom => "Add Red Gam-Jeom?";
    public string AddBlueGamJeom => "Add Blue Gam-Jeom?";
    public string RemoveRedGamJeom => "Remove Red Gam-Jeom?";
    public string RemoveBlueGamJeom => "Remove Blue Gam-Jeom?";
    /// <summary>
    /// Status texts come in pairs: NotConnected and Connected describe the hardware, while
    /// NotConfigured and Configured describe the match.
    /// </summary>
    public string NotConnected => "Not Connected";
    public string NotConfigured => "Not Configured";
    public string Connected => "Hardware Connected";
    public string Configured => "Match Configured";
    public string Exit => "Do you really want to exit?";
}
