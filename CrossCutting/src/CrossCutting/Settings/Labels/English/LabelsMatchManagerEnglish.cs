// File: src/CrossCutting/Settings/Labels/English/LabelsMatchManagerEnglish.cs
namespace CrossCutting.Settings.Labels.English;

using CrossCutting.Settings.Labels.Interfaces;

/// <summary>
/// English texts for match setup and fight management, returned by LabelsMatchManagerFactory for
/// LanguageEnum.English; each getter returns a constant literal.
/// </summary>
public class LabelsMatchManagerEnglish : ILabelsMatchManager
{
    public string Rounds => "Rounds";
    public string RoundTime => "Round Time";
    public string KyeShiTime => "Kye-Shi Time";
    public string RestTime => "Rest Time";
    public string GoldenRoundTime => "Golden Round";
    public string DifferentialScore => "Differential Score";
    public string MaxGamJeom => "Max Gam-Jeom";
    public string VictoryBy => "Victory By";
    public string BodyLevel => "Body Level";
    public string HeadLevel => "Head Level";
    public string BlueAthlete => "Blue Atlhete";
    public string RedAthlete => "Red Atlhete";
    public string Blue => "Blue";
    public string Red => "Red";
    public string Save => "Save";
    /// <summary>
    /// Keeps its lbl prefix because the name must match the ILabelsMatchManager member exactly.
    /// </summary>
    public string lblMatchNumber => "Match Number";

    public string ManageFights => "Manage Fights";
    public string SelectFight => "Select Fight";
    public string NewFight => "New Fight";
    public string Edit => "Edit";
    public string Delete => "Delete";
    public string Cancel => "Cancel";
    public string Select => "Select";
    public string BlueSigla => "Blue Abbreviation";
    public string RedSigla => "Red Abbreviation";
    public string FightNumber => "Number";
    public string AddRow => "Add Row";
    public string ReorderByFightNumber => "Reorder by No.";

    /// <summary>
    /// These titles repeat the ManageFights and SelectFight texts, but they are separate members,
    /// so editing one leaves the other unchanged.
    /// </summary>
    public string FightManagerTitle => "Manage Fights";
    public string FightSelectorTitle => "Select Fight";

    public string FillRequiredFields => "Fill in all required fields.";
    public string SelectFightToEdit => "Select a fight to edit.";
    public string SelectFightToDelete => "Select a fight to delete.";
    public string ConfirmDelete => "Are you sure you want to delete this fight?";
    public string FightDeletedSuccess => "Fight deleted successfully!";
    public string FightSavedSuccess => "Fight saved successfully!";
    public string SelectOneFight => "Select a fight.";

    /// <summary>
    /// Composite format strings that callers must pass through string.Format. For example,
    /// string.Format(ErrorSavingFight, "disk full") gives "Error saving fight: disk full"; shown
    /// unformatted, the {0} appears literally.
    /// </summary>
    public string ErrorLoadingFights => "Error loading fights: {0}";
    public string ErrorSavingFight => "Error saving fight: {0}";
    public string ErrorDeletingFight => "Error deleting fight: {0}";
    
    /// <summary>
    /// Starts with an emoji, so the display font must include that glyph or a placeholder box
    /// appears instead.
    /// </summary>
    public string ClearAll => "🧹 Clear All";
    public string ConfirmClearAll => "Are you sure you want to delete all fights? This action cannot be undone.";
    public string AllFightsClearedSuccess => "All fights cleared successfully!";
    /// <summary>
    /// Also a format string with one {0} slot, like the three error texts above.
    /// </summary>
    public string ErrorClearingFights => "Error clearing fights: {0}";
}
