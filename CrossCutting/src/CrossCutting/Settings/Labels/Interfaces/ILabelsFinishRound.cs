/*
 * Read-only label strings for finishing a round: title, winner, each corner, apply, match, round,
 * per-corner Gam Jeom and points.
 */
namespace CrossCutting.Settings.Labels.Interfaces;

public interface ILabelsFinishRound
{
    string Title { get; }
    string Winner { get; }
    string Blue { get; }
    string Red { get; }
    string Apply { get; }
    string Match { get; }
    string Round { get; }
    string BlueGamJeom { get; }
    string RedGamJeom { get; }
    string Points { get; }
}
