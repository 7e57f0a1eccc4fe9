/*
 * Shows the active fights from the database in an editable grid and writes each committed edit
 * straight back, opening a fresh BaseContext for every read or write. Fights come from the add-row
 * button or the Insert key, from a CSV import, or from a request to the OVR client. The CSV import
 * and the OVR request update the active fight with the same match number or add a new one.
 * Clearing does not delete rows; it sets IsActive to false, and LoadFights reads only active
 * fights ordered by MatchNumber. Match numbers are strings padded to three digits, so text order
 * matches numeric order for numbers of up to three digits. In selection mode, a double-click or
 * the select button stores the fight in SelectedFight and closes the window with DialogResult
 * true.
 */
using CrossCutting.Settings;
using Data;
using Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using Service;
using Service.Ovr;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;

namespace Application.Views;

public partial class FrmFightManager : Window
{
    /// <summary>
    /// When false, a double-click does nothing and the select button only moves the grid cursor.
    /// When true, both close the window with a fight.
    /// </summary>
    public bool IsSelectionMode { get; set; }
    /// <summary>
    /// Set only by SelectFightAndCloseWith, so the caller reads it after the window closes.
    /// </summary>
    public Fight? SelectedFight { get; private set; }

    /// <summary>
    /// Grid source. LoadFights replaces it with a new collection on every call, so it holds the
    /// last database read plus any rows added since.
    /// </summary>
    private ObservableCollection<Fight> _fights = new();

    public FrmFightManager()
    {
        InitializeComponent();
        // Labels are set before loading, so the error text in LoadFights uses the same language
        // tables.
        ConfigureLabels();
        LoadFights();
    }

    private void ConfigureLabels()
    {
        // Label set chosen by the language held in the GlobalRules singleton.
        var labels = CrossCutting.Settings.Language.GetInstance(CrossCutting.Settings.GlobalRules.GetInstance().Language).GetLabelsMatchManager;
        Title = labels.FightManagerTitle;
        runAddRowLabel.Text = "➕ " + labels.AddRow;
        btnReorder.Content = labels.ReorderByFightNumber;
        btnClearAll.Content = labels.ClearAll;
    }

    private void LoadFights()
    {
        // The context is disposed when this block ends, so the Fight objects in the grid are
        // untracked afterwards. Writers therefore add them or Find them by Id in their own
        // context.
        try
        {
            using var context = new BaseContext();
            var fights = context.Fights.Where(f => f.IsActive).OrderBy(f => f.MatchNumber).ToList();
            _fights = new ObservableCollection<Fight>(fights);
            dgvFights.ItemsSource = _fights;
        }
        catch (Exception ex)
        {
            MessageBox.Show(string.Format(CrossCutting.Settings.Language.GetInstance(CrossCutting.Settings.GlobalRules.GetInstance().Language).GetLabelsMatchManager.ErrorLoadingFights, ex.Message),
                "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void btnAddRow_Click(object sender, RoutedEventArgs e)
    {
        // The new row exists only in memory until its first committed cell or row edit reaches
        // SaveFight. There Id 0 sends it down the insert branch.
        var newFight = new Fight
        {
            MatchNumber = GetNextMatchNumber(),
            BlueAthleteName = string.Empty,
            RedAthleteName = string.Empty,
            BlueSigla = string.Empty,
            RedSigla = string.Empty,
            IsActive = true,
            CreatedAt = DateTime.Now
        };

        _fights.Add(newFight);
        dgvFights.ScrollIntoView(newFight);

        // Puts the cursor on the first column and opens it for editing, so the user can type at
        // once.
        var cellInfo = new DataGridCellInfo(newFight, dgvFights.Columns[0]);
        dgvFights.CurrentCell = cellInfo;
        dgvFights.SelectedCells.Clear();
        dgvFights.SelectedCells.Add(cellInfo);
        dgvFights.BeginEdit();
    }

    private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Insert reuses the add-row handler; the key arguments pass as its routed arguments.
        if (e.Key == System.Windows.Input.Key.Insert)
        {
            btnAddRow_Click(sender, e);
        }
    }

    private void btnReorder_Click(object sender, RoutedEventArgs e)
    {
        // Committing the row raises RowEditEnding, which saves at once, so the reload sees what
        // was typed.
        CommitPendingEdits();
        LoadFights();
    }

    private async void btnCarregarOvr_Click(object sender, RoutedEventArgs e)
    {
        var cliente = OvrService.Instancia.Cliente;
        if (cliente == null)
        {
            MessageBox.Show("OVR não está conectado. Conecte-se em Configurações > OVR.",
                "OVR", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // The button stays disabled while the request is pending, so a second request cannot
        // start; it waits up to five seconds.
        btnCarregarOvr.IsEnabled = false;
        var dados = await cliente.SolicitarLutaAsync(TimeSpan.FromSeconds(5));
        btnCarregarOvr.IsEnabled = true;

        // A null result is reported as no fight being available.
        if (dados == null)
        {
            MessageBox.Show("Nenhuma luta disponível no OVR.",
                "OVR", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        try
        {
            using var context = new BaseContext();
            // Matches on the OVR fight id against MatchNumber among active fights. A found fight
            // is tracked by this context, so the assignments below are saved on SaveChanges.
            var fight = context.Fights.FirstOrDefault(f => f.IsActive && f.MatchNumber == dados.LutaId);
            if (fight == null)
            {
                fight = new Fight
                {
                    MatchNumber = dados.LutaId,
                    IsActive = true,
                    CreatedAt = DateTime.Now
                };
            }

            // Only names and national codes are taken from OVR; logos and CreatedAt of an existing
            // fight stay as they are.
            fight.BlueAthleteName = dados.NomeChung;
            fight.BlueSigla = dados.NacaoChung;
            fight.RedAthleteName = dados.NomeHong;
            fight.RedSigla = dados.NacaoHong;

            // Id 0 means the fight was built just above, so it must be added before saving.
            if (fight.Id == 0)
                context.Fights.Add(fight);

            context.SaveChanges();
            LoadFights();

            MessageBox.Show($"Luta carregada: {dados.NomeChung} vs {dados.NomeHong}",
                "OVR", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Erro ao salvar luta do OVR: " + ex.Message,
                "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void btnClearAll_Click(object sender, RoutedEventArgs e)
    {
        var labels = CrossCutting.Settings.Language.GetInstance(CrossCutting.Settings.GlobalRules.GetInstance().Language).GetLabelsMatchManager;
        if (MessageBox.Show(labels.ConfirmClearAll,
            "Confirmação", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            return;

        try
        {
            using var context = new BaseContext();
            // Soft delete: rows stay in the table with IsActive false and vanish from LoadFights.
            var fights = context.Fights.Where(f => f.IsActive).ToList();
            fights.ForEach(f => f.IsActive = false);
            context.SaveChanges();
            LoadFights();
            MessageBox.Show(labels.AllFightsClearedSuccess, "Sucesso", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show(string.Format(labels.ErrorClearingFights, ex.Message),
                "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void dgvFights_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Selection changes don't need to trigger save - only cell edits do
    }

    private void btnImportCsv_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog
        {
            Filter = "CSV (*.csv)|*.csv",
            CheckFileExists = true,
            CheckPathExists = true,
            Multiselect = false
        };

        if (dialog.ShowDialog() != true)
            return;

        try
        {
            var rawLines = File.ReadAllLines(dialog.FileName);
            var imported = 0;

            using var context = new BaseContext();

            foreach (var rawLine in rawLines)
            {
                if (string.IsNullOrWhiteSpace(rawLine))
                    continue;

                // Expected columns are match number, blue name, blue logo as Base64, red name and
                // red logo as Base64. Lines with fewer columns are skipped and extra columns are
                // ignored.
                var cols = ParseCsvLine(rawLine);
                if (cols.Length < 5)
                    continue;

                var matchNumber = NormalizeMatchNumber(cols[0].Trim());
                var blueName = cols[1].Trim();
                var blueLogo = ParseBase64(cols[2].Trim());
                var redName = cols[3].Trim();
                var redLogo = ParseBase64(cols[4].Trim());

                // Looks up an existing active fight in the database. For an existing fight, names
                // and logos are overwritten, and an empty or invalid logo cell sets that logo to
                // null. National codes are left alone.
                var fight = context.Fights.FirstOrDefault(f => f.IsActive && f.MatchNumber == matchNumber);
                if (fight is not null)
                {
                    fight.BlueAthleteName = blueName;
                    fight.BlueLogoAcademia = blueLogo;
                    fight.RedAthleteName = redName;
                    fight.RedLogoAcademia = redLogo;
                }
                else
                {
                    context.Fights.Add(new Fight
                    {
                        MatchNumber = matchNumber,
                        BlueAthleteName = blueName,
                        BlueLogoAcademia = blueLogo,
                        BlueSigla = string.Empty,
                        RedAthleteName = redName,
                        RedLogoAcademia = redLogo,
                        RedSigla = string.Empty,
                        IsActive = true,
                        CreatedAt = DateTime.Now
                    });
                }

                // Counts both updated and inserted fights.
                imported++;
            }

            // All rows of the file go out in one SaveChanges after the loop.
            context.SaveChanges();
            LoadFights();
            MessageBox.Show($"{imported} luta(s) importada(s) com sucesso.", "Importação", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Erro ao importar CSV: " + ex.Message, "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Splits on commas outside double quotes. A doubled quote inside quotes yields one literal
    /// quote, and the quote marks themselves are dropped. For example, 7,"Silva, J",x gives 7,
    /// Silva, J and x, and a trailing comma gives a trailing empty field. The last field is always
    /// added, so the result always has at least one element.
    /// </summary>
    private static string[] ParseCsvLine(string line)
    {
        var parts = new List<string>();
        var sb = new StringBuilder();
        var inQuotes = false;

        for (var i = 0; i < line.Length; i++)
        {
            var c = line[i];
            if (c == '"')
            {
                if (inQuotes && i + 1 < line.Length && line[i + 1] == '"')
                {
                    sb.Append('"');
                    i++;
                }
                else
                {
                    inQuotes = !inQuotes;
                }
            }
            else if (c == ',' && !inQuotes)
            {
                parts.Add(sb.ToString());
                sb.Clear();
            }
            else
            {
                sb.Append(c);
            }
        }

        parts.Add(sb.ToString());
        return parts.ToArray();
    }

    /// <summary>
    /// Returns null for blank or non-Base64 text instead of throwing, so one bad logo cell does not
    /// stop the import.
    /// </summary>
    private static byte[]? ParseBase64(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        try
        {
            return Convert.FromBase64String(value);
        }
        catch
        {
            return null;
        }
    }

    private void dgvFights_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (!IsSelectionMode)
            return;

        // The as cast turns the first selected cell's item into null unless it is a Fight.
        var selectedFight = dgvFights.SelectedCells.FirstOrDefault().Item as Fight;
        if (selectedFight is not null)
            SelectFightAndCloseWith(selectedFight);
    }

    private void btnSelectFight_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button)
            return;

        // The button sits in a row, so its DataContext is that row's Fight.
        var fight = button.DataContext as Fight;
        if (fight is null)
            return;

        dgvFights.ScrollIntoView(fight);
        if (dgvFights.Columns.Count > 0)
            dgvFights.CurrentCell = new DataGridCellInfo(fight, dgvFights.Columns[0]);

        if (IsSelectionMode)
            SelectFightAndCloseWith(fight);
    }

    private void dgvFights_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
        // Cancelled edits are neither normalised nor saved.
        if (e.EditAction != DataGridEditAction.Commit)
            return;

        var editedItem = e.Row.Item;
        var editedFight = editedItem as Fight;
        if (editedFight is null)
            return;

        // Normalize MatchNumber immediately
        editedFight.MatchNumber = NormalizeMatchNumber(editedFight.MatchNumber);

        // Use Background priority to ensure the commit is fully processed
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
        {
            // Runs after the grid has finished processing the cell edit. SaveFight writes the
            // whole Fight, so a new row is inserted on its first committed cell.
            dgvFights.CommitEdit(DataGridEditingUnit.Cell, true);
            SaveFight(editedFight);
        }));
    }

    private void dgvFights_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
    {
        if (e.EditAction != DataGridEditAction.Commit)
            return;

        var editedFight = e.Row.Item as Fight;
        if (editedFight is null)
            return;

        // Saves once the whole row is committed. A cell commit and a row commit can both save the
        // same fight, and after the first insert later saves take the update-by-Id branch.
        SaveFight(editedFight);
    }

    private void CommitPendingEdits()
    {
        // The cell goes first so its value reaches the Fight before the row commit raises
        // RowEditEnding.
        dgvFights.CommitEdit(DataGridEditingUnit.Cell, true);
        dgvFights.CommitEdit(DataGridEditingUnit.Row, true);
    }

    /// <summary>
    /// Works on the in-memory list only and skips match numbers that do not parse as integers. For
    /// example, 007, 012 and A3 give 13, returned as "013"; an empty list gives "001". Values of
    /// 1000 or more are not shortened.
    /// </summary>
    private string GetNextMatchNumber()
    {
        var maxMatchNumber = 0;
        foreach (var fight in _fights)
        {
            if (int.TryParse(fight.MatchNumber, out var numeric) && numeric > maxMatchNumber)
                maxMatchNumber = numeric;
        }

        return (maxMatchNumber + 1).ToString().PadLeft(3, '0');
    }

    /// <summary>
    /// Trims, then left-pads with zeros to three characters: " 7 " becomes "007", "A" becomes "00A"
    /// and "1234" is unchanged. Blank input gives an empty string.
    /// </summary>
    private static string NormalizeMatchNumber(string? matchNumber)
    {
        if (string.IsNullOrWhiteSpace(matchNumber))
        {
            return string.Empty;
        }

        return matchNumber.Trim().PadLeft(3, '0');
    }

    private void SaveFight(Fight editedFight)
    {
        try
        {
            using var context = new BaseContext();
            // Id 0 marks a row never saved. Entity Framework writes the generated key back into
            // the object on SaveChanges, so later saves of the same row update it.
            if (editedFight.Id == 0)
            {
                editedFight.CreatedAt = DateTime.Now;
                editedFight.IsActive = true;
                context.Fights.Add(editedFight);
            }
            else
            {
                // Copies only the editable fields; CreatedAt and IsActive keep their stored
                // values. If no row has this Id, nothing changes.
                var existingFight = context.Fights.Find(editedFight.Id);
                if (existingFight is not null)
                {
                    existingFight.MatchNumber = editedFight.MatchNumber;
                    existingFight.BlueAthleteName = editedFight.BlueAthleteName;
                    existingFight.RedAthleteName = editedFight.RedAthleteName;
                    existingFight.BlueSigla = editedFight.BlueSigla;
                    existingFight.RedSigla = editedFight.RedSigla;
                    existingFight.BlueLogoAcademia = editedFight.BlueLogoAcademia;
                    existingFight.RedLogoAcademia = editedFight.RedLogoAcademia;
                }
            }

            context.SaveChanges();
        }
        catch (Exception ex)
        {
            MessageBox.Show(string.Format(CrossCutting.Settings.Language.GetInstance(CrossCutting.Settings.GlobalRules.GetInstance().Language).GetLabelsMatchManager.ErrorSavingFight, ex.Message),
                "Erro", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void btnBlueLogoUpload_Click(object sender, RoutedEventArgs e)
    {
        // The button's Tag carries the row's Fight. Without it, nothing happens.
        if (sender is not Button { Tag: Fight fight })
            return;

        var logoBytes = PickImageBytes();
        if (logoBytes is null)
            return;

        fight.BlueLogoAcademia = logoBytes;
        SaveFight(fight);
        // Redraws the rows so the logo cells show the new value.
        dgvFights.Items.Refresh();
    }

    private void btnRedLogoUpload_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button { Tag: Fight fight })
            return;

        var logoBytes = PickImageBytes();
        if (logoBytes is null)
            return;

        fight.RedLogoAcademia = logoBytes;
        SaveFight(fight);
        dgvFights.Items.Refresh();
    }

    private void btnBlueLogoClear_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button { Tag: Fight fight })
            return;

        // Clearing is saved right away, like an upload.
        fight.BlueLogoAcademia = null;
        SaveFight(fight);
        dgvFights.Items.Refresh();
    }

    private void btnRedLogoClear_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button { Tag: Fight fight })
            return;

        fight.RedLogoAcademia = null;
        SaveFight(fight);
        dgvFights.Items.Refresh();
    }

    /// <summary>
    /// Returns null when the dialog is cancelled; otherwise it returns the file's bytes unchanged.
    /// </summary>
    private static byte[]? PickImageBytes()
    {
        var dialog = new OpenFileDialog
        {
            Filter = "Imagens (*.PNG;*.JPG;*.JPEG)|*.PNG;*.JPG;*.JPEG",
            CheckFileExists = true,
            CheckPathExists = true,
            Multiselect = false
        };

        return dialog.ShowDialog() == true
            ? File.ReadAllBytes(dialog.FileName)
            : null;
    }

    private void SelectFightAndCloseWith(Fight fight)
    {
        // The fight is stored before DialogResult and Close, so it is in place when the caller
        // resumes.
        SelectedFight = fight;
        DialogResult = true;
        Close();
    }

    /// <summary>
    /// Reads the grid's current selection at call time, apart from SelectedFight.
    /// </summary>
    public Fight? GetSelectedFight()
    {
        return dgvFights.SelectedCells.FirstOrDefault().Item as Fight;
    }
}
