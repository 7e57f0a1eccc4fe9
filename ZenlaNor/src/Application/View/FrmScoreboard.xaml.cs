/*
 * Lets the user edit a match's points, round wins and round time in a modal WPF window, working on
 * a copy until the changes are applied. The constructor clones the given match, pauses the clone,
 * builds a match service from a factory given the clone, and hosts a FrmScore view of the clone.
 * Point buttons forward to the service. Round buttons call the service and recolour themselves,
 * and the time buttons change the clone's time directly. Apply copies the edited fields back onto
 * the original match, raises change notifications, sets DialogResult to true and closes. Every
 * close path disposes the service.
 */
using Application.Patterns.Factory;
using CrossCutting.Settings;
using Domain.Entities;
using Domain.Enums;
using Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Application.View
{
    /// <summary>
    /// Interaction logic for FrmScoreboard.xaml
    /// </summary>
    public partial class FrmScoreboard : Window
    {
        /// <summary>
        /// The match handed in by the caller; in this window it is only written in bttnApply_Click,
        /// so edits reach it only through Apply.
        /// </summary>
        private CurrentMatch _originalMatch;

        /// <summary>
        /// Built from the clone held in CurrentMatch, not from _originalMatch, and disposed in
        /// OnClosing.
        /// </summary>
        private MatchServiceBase _matchService;
        public CurrentMatch CurrentMatch
        {
            get; set;
        }

        /// <summary>
        /// Score display for the clone, created with isScoreboard true and placed in panelScore.
        /// </summary>
        FrmScore _formScore;
        public FrmScoreboard(CurrentMatch currentMatch)
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it writes to controls that call creates.
            ConfiguraLabels();
            _originalMatch = currentMatch;
            // Cloning before anything else reads CurrentMatch keeps the paused status, the service
            // and the score view off the caller's object.
            CurrentMatch = (CurrentMatch)currentMatch.Clone();
            CurrentMatch.MatchStatus = MatchStatusEnum.Paused;
            MatchFactory matchFactory = new(CurrentMatch);
            _matchService = matchFactory.CreateMatch(true);
            _formScore = new FrmScore(CurrentMatch, secondScreen: false, isScoreboard: true);
            panelScore.Child = _formScore;

            // Shown as two-digit fields, so a time of 1 minute 5 seconds gives "01" and "05".
            txtRoundTimeMinutes.Text = CurrentMatch.CurrentTime.Minute.ToString("00");
            txtRoundTimeSeconds.Text = CurrentMatch.CurrentTime.Second.ToString("00");

            // Restores the round colours from the clone: a round is painted dark blue if blue won
            // it, otherwise dark red if red won it, and neither button is painted if no one did.
            if (CurrentMatch.BlueRoundsWinList.Contains(1))
            {
                bttnRound1Blue.Background = new SolidColorBrush(Color.FromRgb(0, 0, 0xAB));
            }
            else if (CurrentMatch.RedRoundsWinList.Contains(1))
            {
                bttnRound1Red.Background = new SolidColorBrush(Color.FromRgb(0xAB, 0, 0));
            }

            if (CurrentMatch.BlueRoundsWinList.Contains(2))
            {
                bttnRound2Blue.Background =  new SolidColorBrush(Color.FromRgb(0, 0, 0xAB));
            }
            else if (CurrentMatch.RedRoundsWinList.Contains(2))
            {
                bttnRound2Red.Background =  new SolidColorBrush(Color.FromRgb(0xAB, 0, 0));
            }
               
        }
        /// <summary>
        /// Reads the scoreboard label set for the language held by the GlobalRules instance and
        /// writes it into the buttons and text blocks.
        /// </summary>
        public void ConfiguraLabels()
        {
            CrossCutting.Settings.Labels.Interfaces.ILabelsScoreboard labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance()
                .Language).GetLabelsScoreboard;
            
            bttnRound1Blue.Content = labels.Blue;
            bttnRound2Blue.Content = labels.Blue;
            bttnRound1Red.Content = labels.Red;
            bttnRound2Red.Content = labels.Red;

            lblHead.Text = labels.Head;
            lblHeadTech.Text = labels.HeadTech;
            lblBody.Text = labels.Body;
            lblBodyTech.Text = labels.BodyTech;
            lblPunch.Text = labels.Punch;
            bttnApply.Content = labels.Apply;

        }
        /// <summary>
        /// Each point handler forwards one click to the matching service method, passing false to
        /// every Add call.
        /// </summary>
        private void btnAddBlueHeadPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddBlueHeadPoint(false);
        }

        private void btnRemoveBlueHeadPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveBlueHeadPoint();
        }

        private void btnAddRedHeadPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddRedHeadPoint(false);
        }

        private void btnRemoveRedHeadPoint_Click(object sender, RoutedEventArgs e)
        {
             _matchService.RemoveRedHeadPoint();
        }
        private void btnAddBlueHeadTechPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddBlueHeadTechPoint(false);
        }

        private void btnRemoveBlueHeadTechPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveBlueHeadTechPoint();
        }

        private void btnAddRedHeadTechPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddRedHeadTechPoint(false);
        }

        private void btnRemoveRedHeadTechPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveRedHeadTechPoint();
        }
        private void btnAddBlueBodyPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddBlueBodyPoint(false);
        }

        private void btnRemoveBlueBodyPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveBlueBodyPoint();
        }

        private void btnAddRedBodyPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddRedBodyPoint(false);
        }

        private void btnRemoveRedBodyPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveRedBodyPoint();
        }
        private void btnAddBlueBodyTechPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddBlueBodyTechPoint(false);
        }

        private void btnRemoveBlueBodyTechPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveBlueBodyTechPoint();
        }

        private void btnAddRedBodyTechPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddRedBodyTechPoint(false);
        }

        private void btnRemoveRedBodyTechPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveRedBodyTechPoint();
        }
        private void btnAddBluePunchPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddBluePunchPoint(false);
        }

        private void btnRemoveBluePunchPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveBluePunchPoint();
        }

        private void btnAddRedPunchPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.AddRedPunchPoint(false);
        }

        private void btnRemoveRedPunchPoint_Click(object sender, RoutedEventArgs e)
        {
            _matchService.RemoveRedPunchPoint();
        }

        /// <summary>
        /// Toggles blue's win of round 1. If blue already holds it, the current round goes back to
        /// 1 and the round-1 blue and both round-2 buttons turn light gray. Otherwise blue is
        /// recorded as winner, and play moves to round 2 only if round 2 is still undecided. For
        /// example, with no rounds decided, one click records the win, sets round 2 and paints the
        /// button dark blue.
        /// </summary>
        private void bttnRound1Blue_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentMatch.BlueRoundsWinList.Contains(1))
            {
                _matchService.SetCurrentRound(1, false);
                bttnRound1Blue.Background = Brushes.LightGray;
                bttnRound2Blue.Background = Brushes.LightGray;
                bttnRound2Red.Background = Brushes.LightGray;
            }
            else
            {
                _matchService.AddBlueRound1(false);
                if (!CurrentMatch.BlueRoundsWinList.Contains(2) && !CurrentMatch.RedRoundsWinList.Contains(2))
                {
                    _matchService.SetCurrentRound(2, false);
                }
                bttnRound1Blue.Background = new SolidColorBrush(Color.FromRgb(0, 0, 0xAB));
                bttnRound1Red.Background = Brushes.LightGray;
            }
           
        }

        /// <summary>
        /// Same toggle as bttnRound1Blue_Click with the colours reversed: a second click on a red
        /// round-1 win returns to round 1 and greys the round-2 buttons.
        /// </summary>
        private void bttnRound1Red_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentMatch.RedRoundsWinList.Contains(1))
            {
                _matchService.SetCurrentRound(1, false);
                bttnRound1Red.Background = Brushes.LightGray;
                bttnRound2Blue.Background = Brushes.LightGray;
                bttnRound2Red.Background = Brushes.LightGray;
            }
            else
            {
                _matchService.AddRedRound1(false);
                if (!CurrentMatch.BlueRoundsWinList.Contains(2) && !CurrentMatch.RedRoundsWinList.Contains(2))
                {
                    _matchService.SetCurrentRound(2, false);
                }
                bttnRound1Red.Background = new SolidColorBrush(Color.FromRgb(0xAB, 0, 0));
                bttnRound1Blue.Background = Brushes.LightGray;
            }
           
        }

        /// <summary>
        /// Round 2 can only be set once round 1 has a winner; otherwise the click does nothing.
        /// </summary>
        private void bttnRound2Blue_Click(object sender, RoutedEventArgs e)
        {
            if (!CurrentMatch.BlueRoundsWinList.Contains(1) && !CurrentMatch.RedRoundsWinList.Contains(1))
                return;

            // A second click on blue's round-2 win sets the current round back to 2 and greys only
            // this button. A first click records the win and moves play to round 3.
            if (CurrentMatch.BlueRoundsWinList.Contains(2))
            {
                _matchService.SetCurrentRound(2, false);
                bttnRound2Blue.Background = Brushes.LightGray;
            }
            else
            {
                _matchService.AddBlueRound2(false);
                _matchService.SetCurrentRound(3, false);
                bttnRound2Blue.Background = new SolidColorBrush(Color.FromRgb(0, 0, 0xAB));
                bttnRound2Red.Background = Brushes.LightGray;
            }
            
        }

        private void bttnRound2Red_Click(object sender, RoutedEventArgs e)
        {
            // Same round-1 precondition as bttnRound2Blue_Click.
            if (!CurrentMatch.BlueRoundsWinList.Contains(1) && !CurrentMatch.RedRoundsWinList.Contains(1))
                return;

            // Mirrors bttnRound2Blue_Click for red: a repeat click returns to round 2, and a first
            // click records the win and moves to round 3.
            if (CurrentMatch.RedRoundsWinList.Contains(2))
            {
                _matchService.SetCurrentRound(2, false);
                bttnRound2Red.Background = Brushes.LightGray;
            }
            else
            {
                _matchService.AddRedRound2(false);
                _matchService.SetCurrentRound(3, false);
                bttnRound2Red.Background = new SolidColorBrush(Color.FromRgb(0xAB, 0, 0));
                bttnRound2Blue.Background = Brushes.LightGray;

            }
            
        }

        /// <summary>
        /// Adds one second and rolls the minute over, so 0:59 becomes 1:00 and the fields show "01"
        /// and "00".
        /// </summary>
        private void bttnAddTime_Click(object sender, RoutedEventArgs e)
        {
            CurrentMatch.CurrentTime = CurrentMatch.CurrentTime.AddSeconds(1);
            txtRoundTimeMinutes.Text = CurrentMatch.CurrentTime.Minute.ToString("00");
            txtRoundTimeSeconds.Text = CurrentMatch.CurrentTime.Second.ToString("00");
            // Raising CurrentRoundTimeString lets views bound to the clone, such as the hosted
            // FrmScore, pick up the new time.
            CurrentMatch.OnPropertyChanged("CurrentRoundTimeString");
        }

        private void bttnRemoveTime_Click(object sender, RoutedEventArgs e)
        {
            // Same as bttnAddTime_Click but one second back, so 1:00 becomes 0:59.
            CurrentMatch.CurrentTime = CurrentMatch.CurrentTime.AddSeconds(-1);
            txtRoundTimeMinutes.Text = CurrentMatch.CurrentTime.Minute.ToString("00");
            txtRoundTimeSeconds.Text = CurrentMatch.CurrentTime.Second.ToString("00");
            CurrentMatch.OnPropertyChanged("CurrentRoundTimeString");
        }

        /// <summary>
        /// Copies the edited state from the clone onto the caller's match field by field, then
        /// raises notifications so views bound to the original refresh.
        /// </summary>
        private void bttnApply_Click(object sender, RoutedEventArgs e)
        {
            _originalMatch.BluePoints = CurrentMatch.BluePoints;
            _originalMatch.RedPoints = CurrentMatch.RedPoints;
            _originalMatch.BlueGamJeom = CurrentMatch.BlueGamJeom;
            _originalMatch.RedGamJeom = CurrentMatch.RedGamJeom;
            _originalMatch.CurrentTime = CurrentMatch.CurrentTime;
            _originalMatch.CurrentRound = CurrentMatch.CurrentRound;
            // New lists are made so the original does not share list instances with the clone
            // after this window closes.
            _originalMatch.BlueRoundsWinList = new List<int>(CurrentMatch.BlueRoundsWinList);
            _originalMatch.RedRoundsWinList = new List<int>(CurrentMatch.RedRoundsWinList);
            _originalMatch.BlueHits = new List<HitEnum>(CurrentMatch.BlueHits);
            _originalMatch.RedHits = new List<HitEnum>(CurrentMatch.RedHits);
            _originalMatch.AthleteWinner = CurrentMatch.AthleteWinner;
            _originalMatch.AthleteWinning = CurrentMatch.AthleteWinning;
            // Only the names raised here are announced to the original's listeners; the other
            // copied fields are set without their own notification.
            _originalMatch.OnPropertyChanged("currentMatch");
            _originalMatch.OnPropertyChanged("BluePoints");
            _originalMatch.OnPropertyChanged("RedPoints");
            _originalMatch.OnPropertyChanged("CurrentTime");
            _originalMatch.OnPropertyChanged("CurrentRoundTimeString");
            // Setting DialogResult to true tells a ShowDialog caller that the edit was applied.
            DialogResult = true;
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Runs for Apply and for any other way the window closes, so the service is released
            // either way.
            _matchService.Dispose();
            base.OnClosing(e);
        }
    }
}
