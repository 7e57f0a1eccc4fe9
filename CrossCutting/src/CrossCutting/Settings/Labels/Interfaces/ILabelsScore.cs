/*
 * Read-only status captions for the score display, such as timeout and rest.
 */
namespace CrossCutting.Settings.Labels.Interfaces;

public interface ILabelsScore
{
    string Timeout { get; }
    string RestTime { get; }
    string NotInitialized { get; }
    string Finished { get; }
}
