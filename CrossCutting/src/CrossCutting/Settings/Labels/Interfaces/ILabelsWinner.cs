/*
 * Two read-only captions, shown for a victory and its winner.
 */
namespace CrossCutting.Settings.Labels.Interfaces;

public interface ILabelsWinner
{
    string Vitory { get; }
    string Winner { get; }
}
