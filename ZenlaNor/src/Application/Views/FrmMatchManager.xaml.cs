/*
 * A WPF dialog that sets match rules and athlete details before a match starts. The constructor
 * fills both country combo boxes with flag items, copies the current values from the GlobalRules
 * singleton into the inputs, applies localized labels and fills empty athlete names. Picking a
 * fight through FrmFightManager pre-fills names, country codes, logos and match number, and fixes
 * the fight id. Saving parses every field into the singleton's GeneralConfiguration and into a
 * separate MatchConfiguration for a new CurrentMatch, links the match to a stored fight, writes
 * the rules to the database and closes with DialogResult true.
 */
using Application.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CrossCutting.Settings;
using CrossCutting.Settings.Labels.Interfaces;
using Data;
using Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Domain.Enums;

namespace Application.Views
{
    /// <summary>
    /// Interaction logic for FrmMatchManager.xaml
    /// </summary>
    public partial class FrmMatchManager : Window
    {
        /// <summary>
        /// Both victory labels are compared with cbxVictoryBy.Text when loading and when saving, so
        /// the combo box item texts must match these strings exactly; any other text saves as
        /// Points.
        /// </summary>
        private const string VictoryPointsLabel = "Points";
        private const string VictoryRoundsLabel = "Rounds";
        /// <summary>
        /// Assigned only by BttnSave_Click, so it is meaningful only after the dialog returns true.
        /// </summary>
        public CurrentMatch CurrentMatch { get; set; }
        /// <summary>
        /// The same list and item instances back both combo boxes, so an item found here with
        /// FirstOrDefault can be assigned directly to SelectedItem.
        /// </summary>
        private List<CountryFlagItem> _countries = new List<CountryFlagItem>();
        /// <summary>
        /// Once set, by the fight picker or by GetOrCreateFightId, it skips the database lookup on
        /// later saves.
        /// </summary>
        private int? _selectedFightId = null;
        /// <summary>
        /// The logos are filled only from a picked fight; otherwise CurrentMatch receives null for
        /// both.
        /// </summary>
        private byte[]? _blueLogoAcademia = null;
        private byte[]? _redLogoAcademia = null;

        public FrmMatchManager()
        {
            // Must run first, because every following call reads or writes named controls.
            InitializeComponent();

            InitializeCountries();
            InitializeRules();
            ConfiguraLabels();
            // Inicializar os TextBox de nomes com valores padrão
            InitializeAthleteNames();
        }

        /// <summary>
        /// Builds one CountryFlagItem per country from the service. It then selects the "BRA" item
        /// in both boxes, or the first item if that code is absent. With an empty list nothing is
        /// selected, and saving then stores empty country codes.
        /// </summary>
        private void InitializeCountries()
        {
            var countryFlags = CountryFlagService.GetAllCountries();
            foreach (var country in countryFlags)
            {
                // A pack URI that points at a flag file embedded as an application resource under
                // Resources/Flag.
                var flagPath = $"pack://application:,,,/Resources/Flag/{country.FlagFileName}";

                _countries.Add(new CountryFlagItem
                {
                    CountryName = country.CountryName,
                    Code = country.Code,
                    FlagPath = flagPath,
                    FlagImage = CreateFlagImage(flagPath)
                });
            }

            cbxSiglaAzul.ItemsSource = _countries;
            cbxSiglaVermelho.ItemsSource = _countries;

            var defaultItem = _countries.FirstOrDefault(c => c.Code == "BRA");
            if (defaultItem != null)
            {
                cbxSiglaAzul.SelectedItem = defaultItem;
                cbxSiglaVermelho.SelectedItem = defaultItem;
                // Returning here skips the first-index fallback below.
                return;
            }

            if (_countries.Any())
            {
                cbxSiglaAzul.SelectedIndex = 0;
                cbxSiglaVermelho.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Returns null for a blank path or for any exception while loading, so a missing flag file
        /// leaves that item without an image instead of failing the whole list.
        /// </summary>
        private static System.Windows.Media.ImageSource? CreateFlagImage(string flagPath)
        {
            if (string.IsNullOrWhiteSpace(flagPath))
            {
                return null;
            }

            try
            {
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(flagPath, UriKind.RelativeOrAbsolute);
                // OnLoad reads the whole image during EndInit, and Freeze makes the bitmap
                // immutable so it can be shared by both combo boxes.
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the current rules into the inputs. Times are stored as DateTime, and only their
        /// minute and second parts are shown as two digits each; a RoundTime of 00:02:05 shows "02"
        /// and "05".
        /// </summary>
        public void InitializeRules()
        {
            cbxRounds.Text = GlobalRules.GetInstance().GeneralConfiguration.Rounds.ToString();

            txtRoundTimeMinutes.Text = GlobalRules.GetInstance().GeneralConfiguration.RoundTime.Minute.ToString("00");
            txtRoundTimeSeconds.Text = GlobalRules.GetInstance().GeneralConfiguration.RoundTime.Second.ToString("00");

            txtKyeShiTimeMinutes.Text = GlobalRules.GetInstance().GeneralConfiguration.KyeShiTime.Minute.ToString("00");
            txtKyeShiTimeSeconds.Text = GlobalRules.GetInstance().GeneralConfiguration.KyeShiTime.Second.ToString("00");

            txtRestTimeMinutes.Text = GlobalRules.GetInstance().GeneralConfiguration.RestTime.Minute.ToString("00");
            txtRestTimeSeconds.Text = GlobalRules.GetInstance().GeneralConfiguration.RestTime.Second.ToString("00");

            txtGoldenRoundMinutes.Text = GlobalRules.GetInstance().GeneralConfiguration.GoldenRoundTime.Minute.ToString("00");
            txtGoldenRoundSeconds.Text = GlobalRules.GetInstance().GeneralConfiguration.GoldenRoundTime.Second.ToString("00");

            txtDifferentialScore.Text = GlobalRules.GetInstance().GeneralConfiguration.DifferentialScore.ToString("00");
            txtMaxGamJeom.Text = GlobalRules.GetInstance().GeneralConfiguration.MaxGamJeom.ToString("00");
            // Unlike the neighbouring fields, this value is written without zero padding.
            txtGamJeomLateSeconds.Text = GlobalRules.GetInstance().GeneralConfiguration.GamJeomLateSeconds.ToString();


            // Any criterion other than Points is shown as the Rounds label.
            cbxVictoryBy.Text = GlobalRules.GetInstance().GeneralConfiguration.VictoryCriteria switch
            {
                VictoryCriteriaEnum.Points => VictoryPointsLabel,
                VictoryCriteriaEnum.Rounds => VictoryRoundsLabel,
                _ => VictoryRoundsLabel
            };


            txtBodyLevel.Text = GlobalRules.GetInstance().GeneralConfiguration.BodyLevel.ToString();
            txtHeadLevel.Text = GlobalRules.GetInstance().GeneralConfiguration.HeadLevel.ToString();
        }

        public void ConfiguraLabels()
        {
            // The label set is chosen by the language stored in the GlobalRules singleton.
            ILabelsMatchManager labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsMatchManager;

            lblRound.Text = labels.Rounds;
            lblRoundTime.Text = labels.RoundTime;
            lblKyeShiTime.Text = labels.KyeShiTime;
            lblRestTime.Text = labels.RestTime;
            lblGoldenRound.Text = labels.GoldenRoundTime;
            lblDifferentialScore.Text = labels.DifferentialScore;
            lblMaxGamJeom.Text = labels.MaxGamJeom;
            lblVictoryBy.Text = labels.VictoryBy;
            lblBodyLevel.Text = labels.BodyLevel;
            lblHeadLevel.Text = labels.HeadLevel;
            lblMatchNumber.Text = labels.lblMatchNumber;
            lblBlueAthlete.Text = labels.BlueAthlete;
            lblRedAthlete.Text = labels.RedAthlete;
            lblBlueSigla.Text = labels.BlueSigla;
            lblRedSigla.Text = labels.RedSigla;
            bttnSave.Content = labels.Save;
            btnManageFights.Content = labels.ManageFights;
        }

        private void CbxSiglaAzul_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) { }
        private void CbxSiglaVermelho_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) { }

        /// <summary>
        /// The first click anywhere on the box opens the drop-down, and the event is marked handled
        /// so the default click handling does not act on it as well. When the list is already open,
        /// the click passes through so an item can be picked.
        /// </summary>
        private void CbxSiglaAzul_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not System.Windows.Controls.ComboBox comboBox)
            {
                return;
            }

            if (!comboBox.IsDropDownOpen)
            {
                comboBox.IsDropDownOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same behaviour as the blue handler, for the red country box.
        /// </summary>
        private void CbxSiglaVermelho_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not System.Windows.Controls.ComboBox comboBox)
            {
                return;
            }

            if (!comboBox.IsDropDownOpen)
            {
                comboBox.IsDropDownOpen = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Fills only empty boxes, so a name already present in a box is kept.
        /// </summary>
        private void InitializeAthleteNames()
        {
            ILabelsMatchManager labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsMatchManager;

            if (string.IsNullOrEmpty(txtBlueName.Text))
            {
                txtBlueName.Text = labels.Blue;
            }

            if (string.IsNullOrEmpty(txtRedName.Text))
            {
                txtRedName.Text = labels.Red;
            }
        }

        /// <summary>
        /// The null check covers calls that arrive before the named controls are assigned. Victory
        /// by Rounds forces three rounds and disables the rounds and golden-round inputs; any other
        /// choice enables them again.
        /// </summary>
        private void CbxVictoryBy_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (cbxVictoryBy == null || cbxRounds == null)
            {
                return;
            }

            if (cbxVictoryBy.Text == VictoryRoundsLabel)
            {
                cbxRounds.Text = "3";
            }

            cbxRounds.IsEnabled = cbxVictoryBy.Text != VictoryRoundsLabel;
            txtGoldenRoundMinutes.IsEnabled = cbxVictoryBy.Text != VictoryRoundsLabel;
            txtGoldenRoundSeconds.IsEnabled = cbxVictoryBy.Text != VictoryRoundsLabel;
        }

        /// <summary>
        /// Each Convert.ToInt32 throws FormatException for non-numeric or empty text. That happens
        /// before the try block, so the exception leaves the handler and the dialog is not closed.
        /// </summary>
        private void BttnSave_Click(object sender, RoutedEventArgs e)
        {
            GlobalRules.GetInstance().GeneralConfiguration.Rounds = Convert.ToInt32(cbxRounds.Text);
            // new DateTime() is midnight of the first day, so a duration is held as a time of day:
            // 2 minutes and 5 seconds becomes 00:02:05. Seconds above 59 carry over, so 1 and 75
            // become 00:02:15.
            GlobalRules.GetInstance().GeneralConfiguration.RoundTime = new DateTime().AddMinutes(Convert.ToInt32(txtRoundTimeMinutes.Text)).AddSeconds(Convert.ToInt32(txtRoundTimeSeconds.Text));
            GlobalRules.GetInstance().GeneralConfiguration.KyeShiTime = new DateTime().AddMinutes(Convert.ToInt32(txtKyeShiTimeMinutes.Text)).AddSeconds(Convert.ToInt32(txtKyeShiTimeSeconds.Text));
            GlobalRules.GetInstance().GeneralConfiguration.RestTime = new DateTime().AddMinutes(Convert.ToInt32(txtRestTimeMinutes.Text)).AddSeconds(Convert.ToInt32(txtRestTimeSeconds.Text));
            GlobalRules.GetInstance().GeneralConfiguration.GoldenRoundTime = new DateTime().AddMinutes(Convert.ToInt32(txtGoldenRoundMinutes.Text)).AddSeconds(Convert.ToInt32(txtGoldenRoundSeconds.Text));
            GlobalRules.GetInstance().GeneralConfiguration.DifferentialScore = Convert.ToInt32(txtDifferentialScore.Text);
            GlobalRules.GetInstance().GeneralConfiguration.MaxGamJeom = Convert.ToInt32(txtMaxGamJeom.Text);
            GlobalRules.GetInstance().GeneralConfiguration.GamJeomLateSeconds = Convert.ToInt32(txtGamJeomLateSeconds.Text);
            // No input exists for late penalty points; all three writes use the fixed value 2.
            GlobalRules.GetInstance().GeneralConfiguration.GamJeomLatePoints = 2;
            GlobalRules.GetInstance().GeneralConfiguration.BodyLevel = Convert.ToInt32(txtBodyLevel.Text);
            GlobalRules.GetInstance().GeneralConfiguration.HeadLevel = Convert.ToInt32(txtHeadLevel.Text);
            GlobalRules.GetInstance().GeneralConfiguration.VictoryCriteria = cbxVictoryBy.Text switch
            {
                VictoryPointsLabel => VictoryCriteriaEnum.Points,
                VictoryRoundsLabel => VictoryCriteriaEnum.Rounds,
                _ => VictoryCriteriaEnum.Points
            };

            // A separate MatchConfiguration is parsed from the same inputs, so the new
            // CurrentMatch gets its own settings object rather than the singleton's.
            var config2 = new MatchConfiguration();
            config2.Rounds = Convert.ToInt32(cbxRounds.Text);
            config2.RoundTime = new DateTime().AddMinutes(Convert.ToInt32(txtRoundTimeMinutes.Text)).AddSeconds(Convert.ToInt32(txtRoundTimeSeconds.Text));
            config2.KyeShiTime = new DateTime().AddMinutes(Convert.ToInt32(txtKyeShiTimeMinutes.Text)).AddSeconds(Convert.ToInt32(txtKyeShiTimeSeconds.Text));
            config2.RestTime = new DateTime().AddMinutes(Convert.ToInt32(txtRestTimeMinutes.Text)).AddSeconds(Convert.ToInt32(txtRestTimeSeconds.Text));
            config2.GoldenRoundTime = new DateTime().AddMinutes(Convert.ToInt32(txtGoldenRoundMinutes.Text)).AddSeconds(Convert.ToInt32(txtGoldenRoundSeconds.Text));
            config2.DifferentialScore = Convert.ToInt32(txtDifferentialScore.Text);
            config2.MaxGamJeom = Convert.ToInt32(txtMaxGamJeom.Text);
            config2.GamJeomLateSeconds = Convert.ToInt32(txtGamJeomLateSeconds.Text);
            config2.GamJeomLatePoints = 2;
            config2.BodyLevel = Convert.ToInt32(txtBodyLevel.Text);
            config2.HeadLevel = Convert.ToInt32(txtHeadLevel.Text);
            config2.VictoryCriteria = cbxVictoryBy.Text switch
            {
                VictoryPointsLabel => VictoryCriteriaEnum.Points,
                VictoryRoundsLabel => VictoryCriteriaEnum.Rounds,
                _ => VictoryCriteriaEnum.Points
            };

            // Country codes fall back to an empty string when nothing is selected. The match
            // number is left-padded to three digits ("7" becomes "007", an empty box becomes
            // "001", longer text is unchanged). GetOrCreateFightId may query and write the
            // database here, outside the try block.
            CurrentMatch = new CurrentMatch(config2)
            {
                IsConfigured = true,
                BlueName = txtBlueName.Text,
                RedName = txtRedName.Text,
                BlueSigla = (cbxSiglaAzul.SelectedItem as CountryFlagItem)?.Code ?? "",
                RedSigla = (cbxSiglaVermelho.SelectedItem as CountryFlagItem)?.Code ?? "",
                BlueLogoAcademia = _blueLogoAcademia,
                RedLogoAcademia = _redLogoAcademia,
                MatchNumber = !string.IsNullOrEmpty(txtMatchNumber.Text) ? txtMatchNumber.Text.PadLeft(3, '0') : "001",
                FightId = GetOrCreateFightId(),
                MatchStatus = MatchStatusEnum.NotInitialized,
            };

            // Updates the first stored GlobalRules row that has a MatchConfiguration; without one,
            // SaveChanges has nothing to write. Exceptions are swallowed, so the dialog still
            // closes with true while the singleton and CurrentMatch already hold the new values.
            try
            {
                using var context = new BaseContext();
                var rules = context.GlobalRules.Include(x => x.MatchConfiguration).FirstOrDefault();
                if (rules?.MatchConfiguration is not null)
                {
                    rules.MatchConfiguration.DifferentialScore = config2.DifferentialScore;
                    rules.MatchConfiguration.MaxGamJeom = config2.MaxGamJeom;
                    rules.MatchConfiguration.GamJeomLateSeconds = config2.GamJeomLateSeconds;
                    rules.MatchConfiguration.GamJeomLatePoints = 2;
                    rules.MatchConfiguration.Rounds = config2.Rounds;
                    rules.MatchConfiguration.RoundTime = config2.RoundTime;
                    rules.MatchConfiguration.KyeShiTime = config2.KyeShiTime;
                    rules.MatchConfiguration.RestTime = config2.RestTime;
                    rules.MatchConfiguration.GoldenRoundTime = config2.GoldenRoundTime;
                    rules.MatchConfiguration.BodyLevel = config2.BodyLevel;
                    rules.MatchConfiguration.HeadLevel = config2.HeadLevel;
                    rules.MatchConfiguration.VictoryCriteria = config2.VictoryCriteria;
                }
                context.SaveChanges();
            }
            catch (Exception) { }
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Opens the fight manager modally in selection mode. Fields are copied only when it
        /// returns true with a selected fight.
        /// </summary>
        public void BtnManageFights_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var managerWindow = new FrmFightManager { IsSelectionMode = true };
            if (managerWindow.ShowDialog() == true)
            {
                var selectedFight = managerWindow.SelectedFight;
                if (selectedFight != null)
                {
                    txtBlueName.Text = selectedFight.BlueAthleteName;
                    txtRedName.Text = selectedFight.RedAthleteName;
                    // Storing the picked id makes GetOrCreateFightId return it directly on save.
                    _selectedFightId = selectedFight.Id;
                    _blueLogoAcademia = selectedFight.BlueLogoAcademia;
                    _redLogoAcademia = selectedFight.RedLogoAcademia;

                    // Codes are matched ignoring case. If no country matches, that combo box keeps
                    // its previous selection.
                    var blueCountry = _countries.FirstOrDefault(c =>
                        c.Code.Equals(selectedFight.BlueSigla, StringComparison.OrdinalIgnoreCase));
                    var redCountry = _countries.FirstOrDefault(c =>
                        c.Code.Equals(selectedFight.RedSigla, StringComparison.OrdinalIgnoreCase));

                    if (blueCountry != null)
                    {
                        cbxSiglaAzul.SelectedItem = blueCountry;
                    }

                    if (redCountry != null)
                    {
                        cbxSiglaVermelho.SelectedItem = redCountry;
                    }

                    // Copied as stored; padding to three digits happens at save time.
                    txtMatchNumber.Text = selectedFight.MatchNumber;
                }
            }
        }

        /// <summary>
        /// Returns the cached fight id when there is one. Otherwise it looks for an active fight
        /// whose match number (padded the same way as at save) and blue and red names equal the
        /// current inputs exactly. If none is found, it inserts a new active fight and reads the Id
        /// after SaveChanges. In both cases the id is cached, so a later save reuses it even if the
        /// names have changed.
        /// </summary>
        private int? GetOrCreateFightId()
        {
            if (_selectedFightId.HasValue)
                return _selectedFightId;

            var matchNumber = !string.IsNullOrEmpty(txtMatchNumber.Text)
                ? txtMatchNumber.Text.PadLeft(3, '0')
                : "001";

            using (var context = new BaseContext())
            {
                // Names are compared as typed, so a different spelling or spacing creates a new
                // fight rather than reusing an existing one.
                var existingFight = context.Fights.FirstOrDefault(f =>
                    f.IsActive &&
                    f.MatchNumber == matchNumber &&
                    f.BlueAthleteName == txtBlueName.Text &&
                    f.RedAthleteName == txtRedName.Text);

                if (existingFight != null)
                {
                    _selectedFightId = existingFight.Id;
                    return _selectedFightId;
                }

                // Logos are not stored on a fight created here; only names, codes, match number,
                // creation time and the active flag are set.
                var newFight = new Fight
                {
                    MatchNumber = matchNumber,
                    BlueAthleteName = txtBlueName.Text,
                    RedAthleteName = txtRedName.Text,
                    BlueSigla = (cbxSiglaAzul.SelectedItem as CountryFlagItem)?.Code ?? "",
                    RedSigla = (cbxSiglaVermelho.SelectedItem as CountryFlagItem)?.Code ?? "",
                    CreatedAt = DateTime.Now,
                    IsActive = true
                };

                context.Fights.Add(newFight);
                context.SaveChanges();

                _selectedFightId = newFight.Id;
                return _selectedFightId;
            }
        }
    }
}
