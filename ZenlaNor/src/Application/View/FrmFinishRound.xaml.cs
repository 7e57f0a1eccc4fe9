/*
 * Shows an end-of-round dialog with the current match's number, round, athlete names, points and
 * Gam-Jeom counts, and lets the operator pick the blue or red athlete as winner. The constructor
 * sets the localized labels, then fills in the match data, then preselects a winner. SelectBlue
 * and SelectRed are the only places that highlight a button and set the public Winner field. Apply
 * and Closing both compare Winner with None before letting the window go.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Domain.Entities;
using Domain.Enums;
using System.ComponentModel;

namespace Application.View
{
    public partial class FrmFinishRound : Window
    {
        /// <summary>
        /// The chosen athlete. It is set only by SelectBlue and SelectRed, and it is public so the
        /// caller can read it after the dialog closes.
        /// </summary>
        public AthleteWinnerEnum Winner;
        /// <summary>
        /// When true, the window cannot close until Winner is something other than None.
        /// </summary>
        private readonly bool _required;
        /// <summary>
        /// This may be null. In that case no match data is shown and no winner is preselected.
        /// </summary>
        private readonly CurrentMatch _currentMatch;

        public FrmFinishRound(bool required = false, CurrentMatch currentMatch = null)
        {
            InitializeComponent();
            _required = required;
            _currentMatch = currentMatch;

            // These calls write to named controls, so they must run after InitializeComponent has
            // created them.
            ConfiguraLabels();
            LoadMatchData();
            AutoSelectWinner();
        }

        public void ConfiguraLabels()
        {
            // Texts come from the Language singleton for the language held by GlobalRules, so they
            // follow whatever language is set when the dialog is built.
            var labels = CrossCutting.Settings.Language.GetInstance(CrossCutting.Settings.GlobalRules.GetInstance().Language).GetLabelsFinishRound;
            Title = labels.Title;
            lblTitle.Text = labels.Winner.ToUpper();
            lblWinner.Text = labels.Title.ToUpper();
            lblBlueButton.Text = labels.Blue.ToUpper();
            lblRedButton.Text = labels.Red.ToUpper();
            bttnApply.Content = labels.Apply.ToUpper();

            // Labels da partida
            lblMatchNumberLabel.Text = labels.Match + ": ";
            lblRoundLabel.Text = labels.Round + ": ";
            lblBlueGamJeomLabel.Text = labels.BlueGamJeom + ": ";
            lblRedGamJeomLabel.Text = labels.RedGamJeom + ": ";
            lblBluePointsLabel.Text = labels.Points;
            lblRedPointsLabel.Text = labels.Points;
        }

        private void LoadMatchData()
        {
            if (_currentMatch == null) return;

            // Número da partida e round
            lblMatchNumber.Text = !string.IsNullOrEmpty(_currentMatch.MatchNumber) ? _currentMatch.MatchNumber : "--";
            lblRound.Text = _currentMatch.CurrentRound.ToString();

            // Nomes dos atletas
            var blueNameDisplay = !string.IsNullOrEmpty(_currentMatch.BlueName) ? _currentMatch.BlueName : "AZUL";
            var redNameDisplay = !string.IsNullOrEmpty(_currentMatch.RedName) ? _currentMatch.RedName : "VERMELHO";

            lblBlueName.Text = blueNameDisplay.ToUpper();
            lblRedName.Text = redNameDisplay.ToUpper();
            lblBlueNameButton.Text = blueNameDisplay;
            lblRedNameButton.Text = redNameDisplay;

            // Pontuação
            lblBluePoints.Text = _currentMatch.TotalBluePoints.ToString();
            lblRedPoints.Text = _currentMatch.TotalRedPoints.ToString();

            // Gam-Jeom
            lblBlueGamJeom.Text = _currentMatch.BlueGamJeom.ToString();
            lblRedGamJeom.Text = _currentMatch.RedGamJeom.ToString();
        }

        private void AutoSelectWinner()
        {
            if (_currentMatch == null) return;

            // Stays null when points and Gam-Jeom are both equal, so neither button is highlighted
            // and Winner is left unchanged.
            AthleteWinnerEnum? suggestedWinner = null;

            // Prioridade 1: Pontuação total maior
            if (_currentMatch.TotalBluePoints != _currentMatch.TotalRedPoints)
            {
                suggestedWinner = _currentMatch.TotalBluePoints > _currentMatch.TotalRedPoints
                    ? AthleteWinnerEnum.Blue
                    : AthleteWinnerEnum.Red;
            }
            // Prioridade 2: Se pontos iguais, Gam-Jeom menor vence
            else if (_currentMatch.BlueGamJeom != _currentMatch.RedGamJeom)
            {
                // Fewer penalties break a points tie. For example, points 4 to 4 with Gam-Jeom
                // blue 1 and red 2 gives Blue.
                suggestedWinner = _currentMatch.BlueGamJeom < _currentMatch.RedGamJeom
                    ? AthleteWinnerEnum.Blue
                    : AthleteWinnerEnum.Red;
            }

            // Aplica a seleção sugerida (apenas visual, não confirma)
            if (suggestedWinner.HasValue)
            {
                // Going through SelectBlue or SelectRed means the suggestion also sets Winner, so
                // Apply can confirm it without another click.
                if (suggestedWinner.Value == AthleteWinnerEnum.Blue)
                {
                    SelectBlue();
                }
                else if (suggestedWinner.Value == AthleteWinnerEnum.Red)
                {
                    SelectRed();
                }
            }
        }

        /// <summary>
        /// Highlights the blue button and resets the red one to neutral grey, so only one button
        /// looks selected. It then records Blue as the Winner.
        /// </summary>
        private void SelectBlue()
        {
            // Destacar botão Blue
            bttnBlue.Background = new SolidColorBrush(Color.FromRgb(33, 150, 243));
            bttnBlue.BorderBrush = new SolidColorBrush(Color.FromRgb(33, 150, 243));
            bttnBlue.Foreground = Brushes.White;

            // Resetar visual do Red
            bttnRed.Background = new SolidColorBrush(Color.FromRgb(66, 66, 66));
            bttnRed.BorderBrush = new SolidColorBrush(Color.FromRgb(97, 97, 97));
            bttnRed.Foreground = Brushes.White;

            Winner = AthleteWinnerEnum.Blue;
        }

        private void SelectRed()
        {
            // Destacar botão Red
            bttnRed.Background = new SolidColorBrush(Color.FromRgb(244, 67, 54));
            bttnRed.BorderBrush = new SolidColorBrush(Color.FromRgb(244, 67, 54));
            bttnRed.Foreground = Brushes.White;

            // Resetar visual do Blue
            bttnBlue.Background = new SolidColorBrush(Color.FromRgb(66, 66, 66));
            bttnBlue.BorderBrush = new SolidColorBrush(Color.FromRgb(97, 97, 97));
            bttnBlue.Foreground = Brushes.White;

            Winner = AthleteWinnerEnum.Red;
        }

        private void bttnBlue_Click(object sender, RoutedEventArgs e)
        {
            SelectBlue();
        }

        private void bttnRed_Click(object sender, RoutedEventArgs e)
        {
            SelectRed();
        }

        private void bttnApply_Click(object sender, RoutedEventArgs e)
        {
            // Apply does nothing while Winner is None. Otherwise it sets DialogResult to true and
            // closes the window.
            if (Winner != AthleteWinnerEnum.None)
            {
                DialogResult = true;
                Close();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancels every close attempt, including the title-bar button, while the dialog is
            // required and Winner is None. A dialog that is not required can close without a
            // choice, and then DialogResult is never set to true.
            if (_required && Winner == AthleteWinnerEnum.None)
            {
                e.Cancel = true;
            }
        }
    }
}
