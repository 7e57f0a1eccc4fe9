/*
 * Read-only strings for match setup and fight management. They cover labels for rounds, timings,
 * GamJeom limits and athlete sides, then captions, window titles, prompts and success or error
 * messages for listing, saving, deleting and clearing fights. Each member is a get-only string, so
 * every implementation must supply all of them.
 */
namespace CrossCutting.Settings.Labels.Interfaces;

public interface ILabelsMatchManager
{
    string Rounds { get; }
    string RoundTime { get; }
    string KyeShiTime { get; }
    string RestTime { get; }
    string GoldenRoundTime { get; }
    string DifferentialScore { get; }
    string MaxGamJeom { get; }
    string VictoryBy { get; }
    string BodyLevel { get; }
    string HeadLevel { get; }
    string BlueAthlete { get; }
    string RedAthlete { get; }
    string Blue { get; }
    string Red { get; }
    string Save { get; }
    /// <summary>
    /// The lower-case prefix is part of the member name, so renaming it changes every
    /// implementation and every caller.
    /// </summary>
    string lblMatchNumber { get; }

    // Fight Manager
    string ManageFights { get; }
    string SelectFight { get; }
    string NewFight { get; }
    string Edit { get; }
    string Delete { get; }
    string Cancel { get; }
    string Select { get; }
    string BlueSigla { get; }
    string RedSigla { get; }
    string FightNumber { get; }
    string AddRow { get; }
    string ReorderByFightNumber { get; }
    string FightManagerTitle { get; }
    string FightSelectorTitle { get; }
    string FillRequiredFields { get; }
    string SelectFightToEdit { get; }
    string SelectFightToDelete { get; }
    /// <summary>
    /// Delete and clear-all each have a confirm, success and error string, save has only success
    /// and error, and loading has only an error.
    /// </summary>
    string ConfirmDelete { get; }
    string FightDeletedSuccess { get; }
    string FightSavedSuccess { get; }
    string SelectOneFight { get; }
    string ErrorLoadingFights { get; }
    string ErrorSavingFight { get; }
    string ErrorDeletingFight { get; }
    string ClearAll { get; }
    string ConfirmClearAll { get; }
    string AllFightsClearedSuccess { get; }
    string ErrorClearingFights { get; }
}
