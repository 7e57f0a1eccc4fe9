/*
 * Read-only display strings for one manager view: round and match controls, external screen on and
 * off toggles, GamJeom add and remove actions for each side, and paired connected or configured
 * states. Callers only read them, and an implementation must supply each value.
 */
namespace CrossCutting.Settings.Labels.Interfaces;

public interface ILabelsManager
{
    string StartRound { get; }
    string Pause { get; }
    string Timeout { get; }
    string KyeShi { get; }
    string MatchLog { get; }
    string Scoreboard { get; }
    string EndMatch { get; }
    string ExternalScreenOn { get; }
    string ExternalScreenOff { get; }
    string MatchManager { get; }
    string HardwareTest { get; }
    string Configuration { get; }
    string Potencia { get; }
    string CheckUpdates { get; }
    string Confirm { get; }
    string AddRedGamJeom { get; }
    string AddBlueGamJeom { get; }
    string RemoveRedGamJeom { get; }
    string RemoveBlueGamJeom { get; }
    string NotConnected { get; }
    string NotConfigured { get; }
    string Connected { get; }
    string Configured { get; }
    string Exit { get; }
}
