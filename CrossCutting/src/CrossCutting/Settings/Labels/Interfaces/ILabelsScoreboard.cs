/*
 * Read-only scoreboard captions: side names, head, body and punch scoring categories, and an apply
 * action.
 */
namespace CrossCutting.Settings.Labels.Interfaces;

public interface ILabelsScoreboard
{
    string Blue { get; }
    string Red { get; }
    string Head { get; }
    string HeadTech { get; }
    string Body { get; }
    string BodyTech { get; }
    string Punch { get; }
    string Apply { get; }
}
