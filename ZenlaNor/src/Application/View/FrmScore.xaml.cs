/*
 * Draws the scoreboard for one match, and can mirror it for a second screen that faces the other
 * way. It follows the CurrentMatch through PropertyChanged and rewrites labels, flags, the timer
 * box, the per-round summary and a matrix of recent scoring windows. The matrix state lives in row
 * lists per side, in "active row" maps and in the judge sets seen on the previous pass. Those are
 * rebuilt from the match on a reset, such as a new round or a new match, and are otherwise updated
 * by diffing. The control also hosts a hardware-test panel that flashes judge joystick buttons and
 * body or head sensor pictures as the signals come in. It observes five SerialConnection instances
 * from construction until CleanUp detaches them.
 */
using CrossCutting.Patterns.ObserverPattern;
using CrossCutting.Settings;
using Domain.Entities;
using Domain.Enums;
using System.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using CrossCutting.Settings.Labels.Interfaces;

namespace Application.View;

/// <summary>
/// Interaction logic for FrmScore.xaml
/// </summary>
public partial class FrmScore : UserControl, IObserver
{
    /// <summary>
    /// The match being shown. SetCurrentMatch replaces it and moves the PropertyChanged
    /// subscription to the new match.
    /// </summary>
    private CurrentMatch CurrentMatch { get; set; }
    private FrmWinner _frmWinner { get; set; }

    /// <summary>
    /// When true, every left and right pair is swapped, so the left side shows red data and the
    /// right side shows blue data. InvertColors also swaps the colours of both sides.
    /// </summary>
    private bool _secondScreen;
    /// <summary>
    /// Stored from the constructor. None of the code shown reads it.
    /// </summary>
    private bool _isScoreboard;

    // Sensor images
    private BitmapSource _blueBodyImage;
    /// <summary>
    /// The colour sensor pictures are shown after a hit in the hardware test, and the gray copies
    /// below them are the resting state. LoadSensorImages fills both sets each time the test panel
    /// opens or is reset.
    /// </summary>
    private BitmapSource _redBodyImage;
    private BitmapSource _blueHeadImage;
    private BitmapSource _redHeadImage;
    private BitmapSource _blueBodyGrayImage;
    private BitmapSource _redBodyGrayImage;
    private BitmapSource _blueHeadGrayImage;
    private BitmapSource _redHeadGrayImage;
    /// <summary>
    /// Per-side icons for punch, body and head. They are drawn in the point matrix cells and are
    /// loaded once in the constructor.
    /// </summary>
    private BitmapSource _bluePunchIndicatorImage;
    private BitmapSource _redPunchIndicatorImage;
    private BitmapSource _blueBodyIndicatorImage;
    private BitmapSource _redBodyIndicatorImage;
    private BitmapSource _blueHeadIndicatorImage;
    private BitmapSource _redHeadIndicatorImage;
    /// <summary>
    /// Upper limit on rows kept per side. TrimRows drops the oldest rows once a list grows past
    /// this.
    /// </summary>
    private const int MaxPointsInMatrix = 12;

    /// <summary>
    /// Kind of scoring action a matrix row tracks. None comes from hits that have no matrix kind,
    /// and every add method ignores it.
    /// </summary>
    private enum JudgeHitType
    {
        None,
        Punch,
        Head,
        Body
    }

    /// <summary>
    /// One line of the point matrix: the hit kind, which of the judges pressed for it, and whether
    /// the match has recorded a point of that kind in this row.
    /// </summary>
    private sealed class PointWindowRow
    {
        public PointWindowRow(JudgeHitType hitType)
        {
            HitType = hitType;
        }

        public JudgeHitType HitType { get; }
        /// <summary>
        /// Set once a matching entry from BlueHits or RedHits is assigned to the row. A row with a
        /// point never takes new judge presses.
        /// </summary>
        public bool HasPoint { get; set; }
        /// <summary>
        /// A set, so a judge who is reported twice in one window is still marked once.
        /// </summary>
        public HashSet<DeviceEnum> Judges { get; } = new HashSet<DeviceEnum>();
    }

    /// <summary>
    /// Matrix rows in order, oldest first. Each side keeps its own data and is mirrored only when
    /// it is drawn.
    /// </summary>
    private readonly List<PointWindowRow> _bluePointRows = new List<PointWindowRow>();
    private readonly List<PointWindowRow> _redPointRows = new List<PointWindowRow>();
    /// <summary>
    /// For each hit kind, the index of the row now collecting judge presses, or null when no window
    /// is open. TrimRows shifts these indexes when old rows are removed.
    /// </summary>
    private readonly Dictionary<JudgeHitType, int?> _blueActiveRows = new Dictionary<JudgeHitType, int?>();
    private readonly Dictionary<JudgeHitType, int?> _redActiveRows = new Dictionary<JudgeHitType, int?>();
    /// <summary>
    /// Aliases for the XAML panels, set before the first UpdatePointWindows. Both methods that draw
    /// the matrix return early while these are null.
    /// </summary>
    private StackPanel _bluePointsMatrix;
    private StackPanel _redPointsMatrix;
    /// <summary>
    /// How many entries of BlueHits and RedHits have already been turned into points. Only entries
    /// past this count are processed on an incremental update.
    /// </summary>
    private int _lastBlueHitsCount;
    private int _lastRedHitsCount;
    /// <summary>
    /// Judge sets seen on the previous pass, one per side and kind. ProcessJudgeWindow compares
    /// them with the current list to find judges who just pressed.
    /// </summary>
    private HashSet<DeviceEnum> _prevBluePunchJudges = new HashSet<DeviceEnum>();
    private HashSet<DeviceEnum> _prevBlueBodyJudges = new HashSet<DeviceEnum>();
    private HashSet<DeviceEnum> _prevBlueHeadJudges = new HashSet<DeviceEnum>();
    private HashSet<DeviceEnum> _prevRedPunchJudges = new HashSet<DeviceEnum>();
    private HashSet<DeviceEnum> _prevRedBodyJudges = new HashSet<DeviceEnum>();
    private HashSet<DeviceEnum> _prevRedHeadJudges = new HashSet<DeviceEnum>();

    /// <summary>
    /// The order of these steps matters. The matrices, indicator images and active-row keys must
    /// exist before SetCurrentMatch, because SetCurrentMatch runs UpdateUI, and that rebuilds and
    /// draws the point matrix.
    /// </summary>
    public FrmScore(CurrentMatch currentMatch, bool secondScreen = false, bool isScoreboard = false)
    {
        InitializeComponent();
        InitializePointMatrices();
        LoadJudgeIndicatorImages();
        InitializePointWindowState();

        _secondScreen = secondScreen;
        _isScoreboard = isScoreboard;

        // Subscribes to the match and fills every label once. Later changes arrive through
        // CurrentMatch_PropertyChanged.
        SetCurrentMatch(currentMatch);

        ConfiguraLabels();

        // Colour swapping happens after the first fill, so only brushes change. The mirrored text
        // was already chosen by the _secondScreen checks in UpdateUI.
        if (_secondScreen)
            InvertColors();

        // Registers for frames from connection indexes 0 to 4. CleanUp detaches from the same five
        // indexes.
        SerialConnection.GetInstance(0).Attach(this);
        SerialConnection.GetInstance(1).Attach(this);
        SerialConnection.GetInstance(2).Attach(this);
        SerialConnection.GetInstance(3).Attach(this);
        SerialConnection.GetInstance(4).Attach(this);
    }

    /// <summary>
    /// Reads the score labels for the language set in GlobalRules. The value is not applied to any
    /// control here.
    /// </summary>
    public void ConfiguraLabels()
    {
        var lang = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsScore;
    }

    /// <summary>
    /// Swaps the two side palettes for the mirrored screen. Each loop changes only brushes whose
    /// colour exactly equals one side's shade, so elements in any other colour keep their look.
    /// </summary>
    private void InvertColors()
    {
        panelBlueContainer.Background = new SolidColorBrush(Color.FromRgb(153, 0, 0));
        panelRedContainer.Background = new SolidColorBrush(Color.FromRgb(0, 51, 153));
        panelBlueAthleteContainer.Background = new SolidColorBrush(Color.FromRgb(153, 0, 0));
        panelRedAthleteContainer.Background = new SolidColorBrush(Color.FromRgb(0, 51, 153));

        // Searches by name through the visual tree that exists at this moment. If the grid is not
        // found, that part is skipped.
        var blueGrid = FindVisualChild<Grid>(panelBlueContainer, "BlueGamJeomGrid");
        if (blueGrid != null)
        {
            blueGrid.Background = new SolidColorBrush(Color.FromRgb(153, 0, 0));
            foreach (var border in FindVisualChildren<Border>(blueGrid))
                if (border.Background is SolidColorBrush bg && bg.Color == Color.FromRgb(0, 70, 200))
                    border.Background = new SolidColorBrush(Color.FromRgb(194, 0, 0));
        }

        var redGrid = FindVisualChild<Grid>(panelRedContainer, "RedGamJeomGrid");
        if (redGrid != null)
        {
            redGrid.Background = new SolidColorBrush(Color.FromRgb(0, 51, 153));
            foreach (var border in FindVisualChildren<Border>(redGrid))
                if (border.Background is SolidColorBrush bg && bg.Color == Color.FromRgb(194, 0, 0))
                    border.Background = new SolidColorBrush(Color.FromRgb(0, 70, 200));
        }

        // In the centre indicators both shades are swapped in one pass. The else branch keeps an
        // ellipse that has just been turned red from being turned back to blue.
        var centerIndicators = FindName("centerIndicators") as StackPanel;
        if (centerIndicators != null)
        {
            foreach (var ellipse in FindVisualChildren<Ellipse>(centerIndicators))
            {
                if (ellipse.Fill is SolidColorBrush brush)
                {
                    if (brush.Color == Color.FromRgb(0, 70, 200))
                        ellipse.Fill = new SolidColorBrush(Color.FromRgb(194, 0, 0));
                    else if (brush.Color == Color.FromRgb(194, 0, 0))
                        ellipse.Fill = new SolidColorBrush(Color.FromRgb(0, 70, 200));
                }
            }
        }

        // Container Azul
        foreach (var b in FindVisualChildren<Border>(panelBlueContainer))
            if (b.Background is SolidColorBrush bg2 && bg2.Color == Color.FromRgb(0, 70, 200))
                b.Background = new SolidColorBrush(Color.FromRgb(214, 0, 0));

        // Container Vermelho
        foreach (var b in FindVisualChildren<Border>(panelRedContainer))
            if (b.Background is SolidColorBrush bg3 && bg3.Color == Color.FromRgb(214, 0, 0))
                b.Background = new SolidColorBrush(Color.FromRgb(0, 70, 200));
    }

    /// <summary>
    /// First element in the subtree that has type T and the given Name, or null if there is none.
    /// </summary>
    private static T FindVisualChild<T>(DependencyObject parent, string name) where T : FrameworkElement
    {
        return FindVisualChildren<T>(parent).FirstOrDefault(x => x.Name == name);
    }

    /// <summary>
    /// Depth-first walk of the visual tree. Each element is yielded before its own descendants, and
    /// the walk is lazy, so FirstOrDefault stops it at the first match.
    /// </summary>
    private static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
    {
        for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
            if (child is T t)
                yield return t;
            foreach (var item in FindVisualChildren<T>(child))
                yield return item;
        }
    }

    /// <summary>
    /// Sets the image to the flag whose code matches countryCode, ignoring case. An empty code, an
    /// unknown code or any load error leaves the current image as it is.
    /// </summary>
    private void LoadCountryFlag(Image imageControl, string countryCode)
    {
        if (imageControl == null || string.IsNullOrEmpty(countryCode)) return;

        try
        {
            var flag = Services.CountryFlagService.GetAllCountries()
                .FirstOrDefault(c => c.Code.Equals(countryCode, StringComparison.OrdinalIgnoreCase));

            if (flag != null)
            {
                // Pack URI into the Resources/Flag folder of the application's resources, built
                // from the flag file name that the service returns.
                var imagePath = $"pack://application:,,,/Resources/Flag/{flag.FlagFileName}";
                imageControl.Source = new BitmapImage(new Uri(imagePath, UriKind.Absolute));
            }
        }
        catch { }
    }

    /// <summary>
    /// An academy logo in the byte array takes precedence over the country flag. When the bytes are
    /// missing, empty or cannot be decoded, the flag for countryCode is used instead.
    /// </summary>
    private void LoadFlagOrLogo(Image imageControl, string countryCode, byte[] logoBytes)
    {
        if (logoBytes != null && logoBytes.Length > 0)
        {
            try
            {
                using var stream = new MemoryStream(logoBytes);
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the MemoryStream can be
                // disposed by the using declaration afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                // Freezing makes the decoded bitmap read-only, and such a bitmap can be used from
                // any thread.
                bitmap.Freeze();
                imageControl.Source = bitmap;
                return;
            }
            catch { }
        }

        LoadCountryFlag(imageControl, countryCode);
    }

    /// <summary>
    /// Moves the PropertyChanged handler from the previous match to the new one, so events from an
    /// old match stop redrawing this control, and then redraws everything.
    /// </summary>
    public void SetCurrentMatch(CurrentMatch currentMatch)
    {
        if (this.CurrentMatch != null)
            this.CurrentMatch.PropertyChanged -= CurrentMatch_PropertyChanged;

        this.CurrentMatch = currentMatch;
        this.CurrentMatch.PropertyChanged += CurrentMatch_PropertyChanged;

        UpdateUI();
    }

    private double _scale = 1;

    /// <summary>
    /// Redraws everything from scratch, used on a new match. It hides the winner panel and the
    /// round summary and rebuilds the point matrix with reset: true.
    /// </summary>
    private void UpdateUI()
    {
        if (CurrentMatch == null) return;

        lblRound.Text = CurrentMatch.CurrentRound.ToString();
        lblTime.Text = CurrentMatch.CurrentRoundTimeString;
        lblMatchNumber.Text = CurrentMatch.MatchNumber;

        UpdateMainPointsLabels();
        // In this pattern the left label shows blue data normally and red data on the second
        // screen. The same pattern repeats for every pair below.
        lblBlueGamjeom.Text = _secondScreen ? CurrentMatch.RedGamJeom.ToString() : CurrentMatch.BlueGamJeom.ToString();
        lblRedGamjeom.Text = _secondScreen ? CurrentMatch.BlueGamJeom.ToString() : CurrentMatch.RedGamJeom.ToString();
        lblBlueName.Text = _secondScreen ? CurrentMatch.RedName : CurrentMatch.BlueName;
        lblRedName.Text = _secondScreen ? CurrentMatch.BlueName : CurrentMatch.RedName;

        LoadFlagOrLogo(imgBlueFlag, _secondScreen ? CurrentMatch.RedSigla : CurrentMatch.BlueSigla, _secondScreen ? CurrentMatch.RedLogoAcademia : CurrentMatch.BlueLogoAcademia);
        LoadFlagOrLogo(imgRedFlag, _secondScreen ? CurrentMatch.BlueSigla : CurrentMatch.RedSigla, _secondScreen ? CurrentMatch.BlueLogoAcademia : CurrentMatch.RedLogoAcademia);

        // Cor inicial branca
        lblBluePoints.Foreground = System.Windows.Media.Brushes.White;
        lblRedPoints.Foreground = System.Windows.Media.Brushes.White;

        // These labels count only entries equal to HitEnum.Hit. For example, the list [Hit, Punch,
        // Hit] shows 2.
        var blue = CurrentMatch.BlueHits.Count(x => x == HitEnum.Hit).ToString();
        var red = CurrentMatch.RedHits.Count(x => x == HitEnum.Hit).ToString();

        lblBlueHitsPoints.Text = _secondScreen ? red : blue;
        lblRedHitsPoints.Text = _secondScreen ? blue : red;
        lblBlueRound.Text = (_secondScreen ? CurrentMatch.RedRoundsWin : CurrentMatch.BlueRoundsWin).ToString();
        lblRedRound.Text = (_secondScreen ? CurrentMatch.BlueRoundsWin : CurrentMatch.RedRoundsWin).ToString();
        // The left label shows the body level and the right label the head level from the match
        // configuration, with no mirroring.
        lblBlueBodyLevel.Text = CurrentMatch.MatchConfiguration.BodyLevel.ToString();
        lblRedHeadLevel.Text = CurrentMatch.MatchConfiguration.HeadLevel.ToString();

        panelWinner.Visibility = Visibility.Collapsed;
        panelBlueRoundIndicators.Visibility = Visibility.Collapsed;
        panelRedRoundIndicators.Visibility = Visibility.Collapsed;
        viewboxBluePoints.Visibility = Visibility.Visible;
        viewboxRedPoints.Visibility = Visibility.Visible;
        panelBluePointsMatrix.Visibility = Visibility.Visible;
        panelRedPointsMatrix.Visibility = Visibility.Visible;
        // reset: true throws away the old window rows and rebuilds them from the hits and judge
        // lists of the match.
        UpdatePointWindows(reset: true);
    }

    /// <summary>
    /// The big numbers have two modes. In rest time they show rounds won, limited to 280 high and
    /// placed at the bottom above a 60 margin. Otherwise they show total points and fill the
    /// viewbox.
    /// </summary>
    private void UpdateMainPointsLabels()
    {
        if (CurrentMatch == null) return;

        if (CurrentMatch.IsRestTime)
        {
            lblBluePoints.Text = (_secondScreen ? CurrentMatch.RedRoundsWin : CurrentMatch.BlueRoundsWin).ToString();
            lblRedPoints.Text = (_secondScreen ? CurrentMatch.BlueRoundsWin : CurrentMatch.RedRoundsWin).ToString();
            viewboxBluePoints.MaxHeight = 280;
            viewboxRedPoints.MaxHeight = 280;
            viewboxBluePoints.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            viewboxRedPoints.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            viewboxBluePoints.Margin = new Thickness(40, 40, 40, 60);
            viewboxRedPoints.Margin = new Thickness(40, 40, 40, 60);
        }
        else
        {
            lblBluePoints.Text = _secondScreen ? CurrentMatch.TotalRedPoints.ToString() : CurrentMatch.TotalBluePoints.ToString();
            lblRedPoints.Text = _secondScreen ? CurrentMatch.TotalBluePoints.ToString() : CurrentMatch.TotalRedPoints.ToString();
            viewboxBluePoints.MaxHeight = double.PositiveInfinity;
            viewboxRedPoints.MaxHeight = double.PositiveInfinity;
            viewboxBluePoints.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            viewboxRedPoints.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            viewboxBluePoints.Margin = new Thickness(40);
            viewboxRedPoints.Margin = new Thickness(40);
        }
    }

    /// <summary>
    /// Rebuilds both round-summary panels from the configured number of rounds, the lists of rounds
    /// won and the match logs. Missing lists are treated as empty.
    /// </summary>
    private void UpdateRoundIndicators()
    {
        if (CurrentMatch == null) return;

        var rounds = CurrentMatch.MatchConfiguration.Rounds;
        var blueWon = CurrentMatch.BlueRoundsWinList ?? new List<int>();
        var redWon = CurrentMatch.RedRoundsWinList ?? new List<int>();
        var matchLogs = CurrentMatch.MatchLogs ?? new List<MatchLog>();

        BuildIndicatorPanel(panelBlueRoundIndicators, isBlueSide: true, rounds: rounds, blueWon: blueWon, redWon: redWon, matchLogs: matchLogs);
        BuildIndicatorPanel(panelRedRoundIndicators, isBlueSide: false, rounds: rounds, blueWon: blueWon, redWon: redWon, matchLogs: matchLogs);
    }

    /// <summary>
    /// Points a side had in a round, taken from the last RoundWinner log entry for that round.
    /// Returns 0 when that round has no such entry yet.
    /// </summary>
    private int GetTotalPointsForRound(int round, bool forBlue, List<MatchLog> matchLogs)
    {
        var log = matchLogs.LastOrDefault(m => m.Round == round && m.History == LogHistoryEnum.RoundWinner);
        if (log != null)
            return forBlue ? log.TotalBluePoints : log.TotalRedPoints;

        return 0;
    }

    /// <summary>
    /// Adds one row for each round from 1 to rounds: the label "R{i}", that side's points, and a
    /// gold dot when that side won the round. The panel is cleared first, so calling it again never
    /// doubles the rows.
    /// </summary>
    private void BuildIndicatorPanel(StackPanel panel, bool isBlueSide, int rounds, List<int> blueWon, List<int> redWon, List<MatchLog> matchLogs)
    {
        panel.Children.Clear();
        var goldenColor = new SolidColorBrush(Color.FromRgb(255, 225, 0));

        for (int i = 1; i <= rounds; i++)
        {
            // Mirroring is done through the forBlue flag. The left panel reads blue points unless
            // _secondScreen is set, and the right panel reads the opposite.
            var totalPoints = isBlueSide
                ? GetTotalPointsForRound(i, forBlue: !_secondScreen, matchLogs)
                : GetTotalPointsForRound(i, forBlue: _secondScreen, matchLogs);

            bool isWon = isBlueSide
                ? (_secondScreen ? redWon.Contains(i) : blueWon.Contains(i))
                : (_secondScreen ? blueWon.Contains(i) : redWon.Contains(i));

            var row = new Grid
            {
                Margin = new Thickness(0, 6, 0, 6),
                Width = 360
            };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The star column takes up the spare width of the 360 row, which pushes the dot in the
            // last column to the right edge.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var roundLabel = new TextBlock
            {
                Text = $"R{i}",
                FontSize = 64,
                FontWeight = FontWeights.Bold,
                Foreground = System.Windows.Media.Brushes.White,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            var scoreLabel = new TextBlock
            {
                Text = totalPoints.ToString(),
                FontSize = 60,
                FontWeight = FontWeights.SemiBold,
                Foreground = System.Windows.Media.Brushes.White,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            // A round that side did not win gets no dot, so column 3 stays empty.
            Ellipse indicator = null;
            if (isWon)
            {
                indicator = new Ellipse
                {
                    Width = 48,
                    Height = 48,
                    Fill = goldenColor,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
            }

            roundLabel.Margin = new Thickness(0, 0, 80, 0); // espaço menor entre R1 e pontos
            scoreLabel.Margin = new Thickness(0, 0, 0, 0);
            Grid.SetColumn(roundLabel, 0);
            Grid.SetColumn(scoreLabel, 1);
            row.Children.Add(roundLabel);
            row.Children.Add(scoreLabel);

            if (indicator != null)
            {
                Grid.SetColumn(indicator, 3);
                row.Children.Add(indicator);
            }

            panel.Children.Add(row);
        }
    }

    /// <summary>
    /// Handles PropertyChanged from the match. The name "currentMatch" refreshes every group below,
    /// and any other name refreshes only its own group. Any exception thrown inside is caught and
    /// dropped.
    /// </summary>
    private void CurrentMatch_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        try
        {
            // Invoke runs the updates on the UI thread and waits for them, so the match may raise
            // its events from another thread.
            base.Dispatcher.Invoke(() =>
            {
                // Runs on every notification, whatever property changed.
                lblRoundText.Text = CurrentMatch.IsGoldenRound ? "GOLDEN ROUND" : "ROUND";

                if (e.PropertyName == "currentMatch" || e.PropertyName == "CurrentRoundTimeString")
                    lblTime.Text = CurrentMatch.CurrentRoundTimeString;

                // On a "currentMatch" refresh both time checks pass, and this one runs second, so
                // the time label shows the kye-shi string.
                if (e.PropertyName == "currentMatch" || e.PropertyName == "CurrentKyeShiTimeString")
                    lblTime.Text = CurrentMatch.CurrentKyeShiTimeString;

                // Both numbers are reset to white, and then only the leading side turns yellow. On
                // the second screen Blue leading colours the right label.
                if (e.PropertyName == "currentMatch" || e.PropertyName == "Winning")
                {
                    lblBluePoints.Foreground = System.Windows.Media.Brushes.White;
                    lblRedPoints.Foreground = System.Windows.Media.Brushes.White;
                    if ((CurrentMatch.AthleteWinning == AthleteWinnerEnum.Blue && !_secondScreen) ||
                        (CurrentMatch.AthleteWinning == AthleteWinnerEnum.Red && _secondScreen))
                        lblBluePoints.Foreground = System.Windows.Media.Brushes.Yellow;
                    if ((CurrentMatch.AthleteWinning == AthleteWinnerEnum.Red && !_secondScreen) ||
                        (CurrentMatch.AthleteWinning == AthleteWinnerEnum.Blue && _secondScreen))
                        lblRedPoints.Foreground = System.Windows.Media.Brushes.Yellow;
                }

                // A point total change also brings in new hits, so the hit counters are refreshed
                // and the matrix is updated incrementally with the new entries.
                if (e.PropertyName == "currentMatch" || e.PropertyName == "TotalBluePoints" || e.PropertyName == "TotalRedPoints")
                {
                    UpdateMainPointsLabels();
                    var blue = CurrentMatch.BlueHits.Count(x => x == HitEnum.Hit).ToString();
                    var red = CurrentMatch.RedHits.Count(x => x == HitEnum.Hit).ToString();
                    lblBlueHitsPoints.Text = _secondScreen ? red : blue;
                    lblRedHitsPoints.Text = _secondScreen ? blue : red;
                    UpdatePointWindows(reset: false);
                }

                if (e.PropertyName == "currentMatch" || e.PropertyName == "BlueGamJeom" || e.PropertyName == "RedGamJeom")
                {
                    lblBlueGamjeom.Text = _secondScreen ? CurrentMatch.RedGamJeom.ToString() : CurrentMatch.BlueGamJeom.ToString();
                    lblRedGamjeom.Text = _secondScreen ? CurrentMatch.BlueGamJeom.ToString() : CurrentMatch.RedGamJeom.ToString();
                }

                if (e.PropertyName == "currentMatch" || e.PropertyName == "BlueName" || e.PropertyName == "RedName")
                {
                    lblBlueName.Text = _secondScreen ? CurrentMatch.RedName : CurrentMatch.BlueName;
                    lblRedName.Text = _secondScreen ? CurrentMatch.BlueName : CurrentMatch.RedName;
                }

                if (e.PropertyName == "currentMatch" || e.PropertyName == "BlueSigla" || e.PropertyName == "RedSigla")
                {
                    LoadFlagOrLogo(imgBlueFlag, _secondScreen ? CurrentMatch.RedSigla : CurrentMatch.BlueSigla, _secondScreen ? CurrentMatch.RedLogoAcademia : CurrentMatch.BlueLogoAcademia);
                    LoadFlagOrLogo(imgRedFlag, _secondScreen ? CurrentMatch.BlueSigla : CurrentMatch.RedSigla, _secondScreen ? CurrentMatch.BlueLogoAcademia : CurrentMatch.RedLogoAcademia);
                }

                // Only an actual CurrentRound change clears the matrix. The "currentMatch" case
                // already got its reset from UpdateUI.
                if (e.PropertyName == "currentMatch" || e.PropertyName == "CurrentRound")
                {
                    // Round
                    lblRound.Text = CurrentMatch.CurrentRound.ToString();
                    if (e.PropertyName == "CurrentRound")
                        UpdatePointWindows(reset: true);
                }

                // Só atualiza se a partida NÃO tiver terminado
                if (e.PropertyName == "BlueRoundsWin" && !CurrentMatch.IsFinished)
                {
                    lblBlueRound.Text = (_secondScreen ? CurrentMatch.RedRoundsWin : CurrentMatch.BlueRoundsWin).ToString();
                    lblRedRound.Text = (_secondScreen ? CurrentMatch.BlueRoundsWin : CurrentMatch.RedRoundsWin).ToString();

                    if (panelBlueRoundIndicators.Visibility == Visibility.Visible)
                    {
                        UpdateRoundIndicators();
                    }
                    UpdateMainPointsLabels();
                }
                // Same refresh as for BlueRoundsWin. The round summary is rebuilt only when it is
                // on screen, which is during rest time.
                if (e.PropertyName == "RedRoundsWin" && !CurrentMatch.IsFinished)
                {
                    lblBlueRound.Text = (_secondScreen ? CurrentMatch.RedRoundsWin : CurrentMatch.BlueRoundsWin).ToString();
                    lblRedRound.Text = (_secondScreen ? CurrentMatch.BlueRoundsWin : CurrentMatch.RedRoundsWin).ToString();

                    if (panelBlueRoundIndicators.Visibility == Visibility.Visible)
                    {
                        UpdateRoundIndicators();
                    }
                    UpdateMainPointsLabels();
                }

                // Runs once the finished flag changes. The round counters are written even though
                // the two handlers above skip them after the match is finished.
                if (e.PropertyName == "IsFinished")
                {
                    lblBlueRound.Text = (_secondScreen ? CurrentMatch.RedRoundsWin : CurrentMatch.BlueRoundsWin).ToString();
                    lblRedRound.Text = (_secondScreen ? CurrentMatch.BlueRoundsWin : CurrentMatch.RedRoundsWin).ToString();

                    // Mostra mensagem de vitória se a luta já terminou
                    if (CurrentMatch.IsFinished && CurrentMatch.AthleteWinner != AthleteWinnerEnum.None)
                    {
                        // Falls back to "BLUE" or "RED" when the winner's name is null or empty.
                        // The name and colour follow AthleteWinner directly and are not mirrored.
                        var winnerName = CurrentMatch.AthleteWinner == AthleteWinnerEnum.Blue
                            ? (!string.IsNullOrEmpty(CurrentMatch.BlueName) ? CurrentMatch.BlueName : "BLUE")
                            : (!string.IsNullOrEmpty(CurrentMatch.RedName) ? CurrentMatch.RedName : "RED");
                        var winnerColor = CurrentMatch.AthleteWinner == AthleteWinnerEnum.Blue
                            ? Color.FromRgb(0, 70, 200)
                            : Color.FromRgb(214, 0, 0);

                        // The victory text is taken from the winner labels for the current
                        // language. finish: true keeps the banner on the second screen.
                        var labelsWinner = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsWinner;
                        ShowWinner(labelsWinner.Vitory, winnerName, winnerColor, finish: true);
                    }
                }

                // Atualiza Round Indicators e Points Matrix no intervalo
                if (e.PropertyName == "currentMatch" || e.PropertyName == "Status")
                {
                    // Rest time shows the round summary in place of the point matrix. The big
                    // numbers stay visible in both modes, and UpdateMainPointsLabels switches what
                    // they show.
                    bool isRest = CurrentMatch.IsRestTime;
                    panelBlueRoundIndicators.Visibility = isRest ? Visibility.Visible : Visibility.Collapsed;
                    panelRedRoundIndicators.Visibility = isRest ? Visibility.Visible : Visibility.Collapsed;
                    viewboxBluePoints.Visibility = Visibility.Visible;
                    viewboxRedPoints.Visibility = Visibility.Visible;
                    panelBluePointsMatrix.Visibility = isRest ? Visibility.Collapsed : Visibility.Visible;
                    panelRedPointsMatrix.Visibility = isRest ? Visibility.Collapsed : Visibility.Visible;

                    UpdateMainPointsLabels();

                    if (isRest)
                    {
                        UpdateRoundIndicators();
                    }

                    ILabelsScore labelsScore = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsScore;
                    // The checks run in priority order: paused, then rest, then kye-shi, then
                    // running. A paused match uses the Timeout style even if another flag is set
                    // as well.
                    if (CurrentMatch.IsPaused)
                    {
                        lblTimeBorder.Background = Brushes.Black;
                        lblTimeBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 229, 0));
                        lblTimeBorder.BorderThickness = new Thickness(5);
                        lblTime.Foreground = new SolidColorBrush(Color.FromRgb(255, 229, 0));
                        lblPauseTextBorder.Background = new SolidColorBrush(Color.FromRgb(255, 229, 0));
                        lblPauseText.Text = labelsScore.Timeout.ToUpper();
                        lblPauseText.Foreground = Brushes.Black;
                        lblTime.Text = CurrentMatch.CurrentRoundTimeString;
                    }
                    else if (CurrentMatch.IsRestTime)
                    {
                        lblTimeBorder.Background = Brushes.Black;
                        lblTimeBorder.BorderBrush = Brushes.Black;
                        lblTimeBorder.BorderThickness = new Thickness(5);
                        lblTime.Foreground = Brushes.White;
                        lblPauseTextBorder.Background = Brushes.Black;
                        lblPauseText.Text = labelsScore.RestTime.ToUpper();
                        lblPauseText.Foreground = Brushes.White;
                    }
                    else if (CurrentMatch.IsKyeShi)
                    {
                        lblTimeBorder.Background = Brushes.Black;
                        lblTimeBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 229, 0));
                        lblTimeBorder.BorderThickness = new Thickness(5);
                        lblTime.Foreground = new SolidColorBrush(Color.FromRgb(255, 229, 0));
                        lblPauseTextBorder.Background = new SolidColorBrush(Color.FromRgb(255, 229, 0));
                        lblPauseText.Text = "DOCTOR";
                        lblPauseText.Foreground = Brushes.Black;
                    }
                    else
                    {
                        lblTimeBorder.Background = Brushes.Black;
                        lblTimeBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(255, 229, 0));
                        lblTimeBorder.BorderThickness = new Thickness(5);
                        lblTime.Foreground = Brushes.White;
                        lblPauseTextBorder.Background = Brushes.Black;
                        lblPauseText.Text = "";
                        lblPauseText.Foreground = Brushes.Black;
                    }
                }
                // A change in any judge list only diffs the judge sets against the previous pass.
                // It does not clear the matrix.
                if (e.PropertyName == "currentMatch" || e.PropertyName == "JudgeBlueBody" || e.PropertyName == "JudgeBlueHead" || e.PropertyName == "JudgeBluePunch" || e.PropertyName == "JudgeRedBody" || e.PropertyName == "JudgeRedHead" || e.PropertyName == "JudgeRedPunch")
                {
                    UpdatePointWindows(reset: false);
                }
            });
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Takes the panels from XAML so that the matrix methods can tell whether they are ready.
    /// </summary>
    private void InitializePointMatrices()
    {
        _bluePointsMatrix = panelBluePointsMatrix;
        _redPointsMatrix = panelRedPointsMatrix;
    }

    /// <summary>
    /// Puts an explicit null for each of the three real hit kinds, so TrimRows finds every key when
    /// it shifts indexes.
    /// </summary>
    private void InitializePointWindowState()
    {
        _blueActiveRows.Clear();
        _redActiveRows.Clear();

        _blueActiveRows[JudgeHitType.Punch] = null;
        _blueActiveRows[JudgeHitType.Body] = null;
        _blueActiveRows[JudgeHitType.Head] = null;
        _redActiveRows[JudgeHitType.Punch] = null;
        _redActiveRows[JudgeHitType.Body] = null;
        _redActiveRows[JudgeHitType.Head] = null;
    }

    /// <summary>
    /// Loads the icons used in matrix cells. These are the same files that the hardware test uses
    /// for its sensor pictures.
    /// </summary>
    private void LoadJudgeIndicatorImages()
    {
        _bluePunchIndicatorImage = LoadImage("Resources/Sensors/blue_punch.png");
        _redPunchIndicatorImage = LoadImage("Resources/Sensors/red_punch.png");
        _blueBodyIndicatorImage = LoadImage("Resources/Sensors/blue_body.png");
        _redBodyIndicatorImage = LoadImage("Resources/Sensors/red_body.png");
        _blueHeadIndicatorImage = LoadImage("Resources/Sensors/blue_head.png");
        _redHeadIndicatorImage = LoadImage("Resources/Sensors/red_head.png");
    }

    /// <summary>
    /// Keeps the point matrix in step with the match and then redraws it. A reset rebuilds every
    /// row from the hit lists and judge lists. Otherwise judge changes and new hit entries are
    /// applied on top of the current rows.
    /// </summary>
    private void UpdatePointWindows(bool reset = false)
    {
        if (CurrentMatch == null || _bluePointsMatrix == null || _redPointsMatrix == null)
            return;

        // On a reset the saved judge sets are set to the current lists, so the next incremental
        // pass sees these judges as already handled.
        if (reset)
        {
            _bluePointRows.Clear();
            _redPointRows.Clear();
            _blueActiveRows[JudgeHitType.Punch] = null;
            _blueActiveRows[JudgeHitType.Body] = null;
            _blueActiveRows[JudgeHitType.Head] = null;
            _redActiveRows[JudgeHitType.Punch] = null;
            _redActiveRows[JudgeHitType.Body] = null;
            _redActiveRows[JudgeHitType.Head] = null;

            _prevBluePunchJudges = new HashSet<DeviceEnum>(CurrentMatch.JudgeBluePunch);
            _prevBlueBodyJudges = new HashSet<DeviceEnum>(CurrentMatch.JudgeBlueBody);
            _prevBlueHeadJudges = new HashSet<DeviceEnum>(CurrentMatch.JudgeBlueHead);
            _prevRedPunchJudges = new HashSet<DeviceEnum>(CurrentMatch.JudgeRedPunch);
            _prevRedBodyJudges = new HashSet<DeviceEnum>(CurrentMatch.JudgeRedBody);
            _prevRedHeadJudges = new HashSet<DeviceEnum>(CurrentMatch.JudgeRedHead);

            // The counters are cleared and then set to the full list counts at the end, because
            // every hit has just been replayed into rows.
            _lastBlueHitsCount = 0;
            _lastRedHitsCount = 0;

            // Hits are replayed first, so each kind fills rows in order. The judges pressing right
            // now then go into an unscored row of their kind, appended after the scored rows when
            // no free one exists.
            foreach (var hit in CurrentMatch.BlueHits)
                AddPointResult(_bluePointRows, _blueActiveRows, GetPointHitType(hit));

            foreach (var hit in CurrentMatch.RedHits)
                AddPointResult(_redPointRows, _redActiveRows, GetPointHitType(hit));

            foreach (var judge in CurrentMatch.JudgeBluePunch)
                AddJudgeToRow(_bluePointRows, _blueActiveRows, JudgeHitType.Punch, judge);
            foreach (var judge in CurrentMatch.JudgeBlueBody)
                AddJudgeToRow(_bluePointRows, _blueActiveRows, JudgeHitType.Body, judge);
            foreach (var judge in CurrentMatch.JudgeBlueHead)
                AddJudgeToRow(_bluePointRows, _blueActiveRows, JudgeHitType.Head, judge);

            foreach (var judge in CurrentMatch.JudgeRedPunch)
                AddJudgeToRow(_redPointRows, _redActiveRows, JudgeHitType.Punch, judge);
            foreach (var judge in CurrentMatch.JudgeRedBody)
                AddJudgeToRow(_redPointRows, _redActiveRows, JudgeHitType.Body, judge);
            foreach (var judge in CurrentMatch.JudgeRedHead)
                AddJudgeToRow(_redPointRows, _redActiveRows, JudgeHitType.Head, judge);

            _lastBlueHitsCount = CurrentMatch.BlueHits.Count;
            _lastRedHitsCount = CurrentMatch.RedHits.Count;
        }
        else
        {
            // Judge presses are applied before the new hits in the same pass. AddPointResult then
            // marks the earliest unscored row of the kind, which can be a row these presses have
            // just opened.
            ProcessJudgeWindow(CurrentMatch.JudgeBluePunch, ref _prevBluePunchJudges, JudgeHitType.Punch, _bluePointRows, _blueActiveRows);
            ProcessJudgeWindow(CurrentMatch.JudgeBlueBody, ref _prevBlueBodyJudges, JudgeHitType.Body, _bluePointRows, _blueActiveRows);
            ProcessJudgeWindow(CurrentMatch.JudgeBlueHead, ref _prevBlueHeadJudges, JudgeHitType.Head, _bluePointRows, _blueActiveRows);

            ProcessJudgeWindow(CurrentMatch.JudgeRedPunch, ref _prevRedPunchJudges, JudgeHitType.Punch, _redPointRows, _redActiveRows);
            ProcessJudgeWindow(CurrentMatch.JudgeRedBody, ref _prevRedBodyJudges, JudgeHitType.Body, _redPointRows, _redActiveRows);
            ProcessJudgeWindow(CurrentMatch.JudgeRedHead, ref _prevRedHeadJudges, JudgeHitType.Head, _redPointRows, _redActiveRows);

            // Only list entries after the saved count are processed. For example, with 3 already
            // handled and 5 in the list now, the entries at indexes 3 and 4 become points.
            if (CurrentMatch.BlueHits.Count > _lastBlueHitsCount)
            {
                for (int i = _lastBlueHitsCount; i < CurrentMatch.BlueHits.Count; i++)
                    AddPointResult(_bluePointRows, _blueActiveRows, GetPointHitType(CurrentMatch.BlueHits[i]));
            }

            if (CurrentMatch.RedHits.Count > _lastRedHitsCount)
            {
                for (int i = _lastRedHitsCount; i < CurrentMatch.RedHits.Count; i++)
                    AddPointResult(_redPointRows, _redActiveRows, GetPointHitType(CurrentMatch.RedHits[i]));
            }

            _lastBlueHitsCount = CurrentMatch.BlueHits.Count;
            _lastRedHitsCount = CurrentMatch.RedHits.Count;
        }

        UpdatePointMatrices();
    }

    /// <summary>
    /// Diffs one judge list against the previous snapshot. Judges who are new since the last pass
    /// are added to the active window for hitType. When the list is empty, the window has closed:
    /// judge marks of that kind are wiped from all rows, and the active row is dropped.
    /// </summary>
    private void ProcessJudgeWindow(
        IList<DeviceEnum> currentJudges,
        ref HashSet<DeviceEnum> previousJudges,
        JudgeHitType hitType,
        List<PointWindowRow> rows,
        Dictionary<JudgeHitType, int?> activeRows)
    {
        // Converting to a set removes duplicates, so the diff and the empty check work on each
        // distinct judge.
        var current = currentJudges.ToHashSet();
        var added = current.Except(previousJudges);

        foreach (var judge in added)
            AddJudgeToRow(rows, activeRows, hitType, judge);

        // Scored rows keep their HasPoint flag and lose only their judge icons, so after a window
        // closes only the point cells stay lit.
        if (current.Count == 0)
        {
            ClearJudgesForHitType(rows, hitType);
            activeRows[hitType] = null;
        }

        // previousJudges is a ref parameter, so this replaces the caller's snapshot field
        // directly.
        previousJudges = current;
    }

    private void ClearJudgesForHitType(List<PointWindowRow> rows, JudgeHitType hitType)
    {
        foreach (var row in rows.Where(x => x.HitType == hitType))
            row.Judges.Clear();
    }

    /// <summary>
    /// Puts a judge's press into the row that collects presses for hitType. The saved active row is
    /// reused while it exists, is still unscored and has the right kind. Otherwise the earliest
    /// unscored row of that kind is used, or a new row is appended, and that index becomes the
    /// active row.
    /// </summary>
    private void AddJudgeToRow(List<PointWindowRow> rows, Dictionary<JudgeHitType, int?> activeRows, JudgeHitType hitType, DeviceEnum judge)
    {
        if (hitType == JudgeHitType.None)
            return;

        int targetIndex;
        var activeIndex = activeRows.TryGetValue(hitType, out var mappedIndex) ? mappedIndex : null;
        // Checks the index against bounds and state before using it. After a trim or a reset the
        // saved index can point past the list or at a row that already has its point.
        if (activeIndex is >= 0 and < int.MaxValue && activeIndex < rows.Count && !rows[activeIndex.Value].HasPoint && rows[activeIndex.Value].HitType == hitType)
        {
            targetIndex = activeIndex.Value;
        }
        else
        {
            // Example: rows [Punch scored, Body, Punch] with no usable active Punch row: a Punch
            // press goes into index 2, and 2 is saved as the active row.
            var freeIndex = rows.FindIndex(row => !row.HasPoint && row.HitType == hitType);
            if (freeIndex < 0)
            {
                rows.Add(new PointWindowRow(hitType));
                freeIndex = rows.Count - 1;
            }

            activeRows[hitType] = freeIndex;
            targetIndex = freeIndex;
        }

        // Adding a judge who is already there does nothing, because the set ignores duplicates. A
        // trim can follow when a new row was appended.
        rows[targetIndex].Judges.Add(judge);
        TrimRows(rows, activeRows);
    }

    /// <summary>
    /// Records a point of the given kind in the earliest row of that kind that has no point yet,
    /// where judges may already have pressed. When every such row is scored, a new row is appended
    /// with its point set.
    /// </summary>
    private void AddPointResult(List<PointWindowRow> rows, Dictionary<JudgeHitType, int?> activeRows, JudgeHitType hitType)
    {
        if (hitType == JudgeHitType.None)
            return;

        var targetRow = rows.FirstOrDefault(x => !x.HasPoint && x.HitType == hitType);
        if (targetRow == null)
        {
            targetRow = new PointWindowRow(hitType) { HasPoint = true };
            rows.Add(targetRow);
        }
        else
        {
            targetRow.HasPoint = true;
        }

        TrimRows(rows, activeRows);
    }

    /// <summary>
    /// Keeps at most MaxPointsInMatrix rows by dropping the oldest ones and shifting the saved
    /// active indexes to match. Example: 14 rows, so 2 are removed, active index 5 becomes 3, and
    /// active index 1 becomes null because its row is gone.
    /// </summary>
    private void TrimRows(List<PointWindowRow> rows, Dictionary<JudgeHitType, int?> activeRows)
    {
        if (rows.Count <= MaxPointsInMatrix)
            return;

        var removedCount = rows.Count - MaxPointsInMatrix;
        rows.RemoveRange(0, removedCount);

        // The keys are copied to a list first, because the loop writes to the dictionary while
        // going through the keys.
        foreach (var key in activeRows.Keys.ToList())
        {
            var mapped = activeRows[key];
            if (mapped.HasValue)
            {
                var shifted = mapped.Value - removedCount;
                activeRows[key] = shifted < 0 ? null : shifted;
            }
        }
    }

    /// <summary>
    /// Icon for a row's kind and the side's colour. None gives null, and its cells then draw no
    /// picture.
    /// </summary>
    private ImageSource GetIndicatorImage(JudgeHitType hitType, bool isBlue)
    {
        return hitType switch
        {
            JudgeHitType.Punch => isBlue ? _bluePunchIndicatorImage : _redPunchIndicatorImage,
            JudgeHitType.Head => isBlue ? _blueHeadIndicatorImage : _redHeadIndicatorImage,
            JudgeHitType.Body => isBlue ? _blueBodyIndicatorImage : _redBodyIndicatorImage,
            _ => null
        };
    }

    /// <summary>
    /// On the second screen the red rows are drawn in the left panel with red icons and the blue
    /// rows in the right panel, so icon colours always match the athlete.
    /// </summary>
    private void UpdatePointMatrices()
    {
        if (CurrentMatch == null || _bluePointsMatrix == null || _redPointsMatrix == null)
            return;

        if (_secondScreen)
        {
            RenderPointRows(_bluePointsMatrix, _redPointRows, false);
            RenderPointRows(_redPointsMatrix, _bluePointRows, true);
        }
        else
        {
            RenderPointRows(_bluePointsMatrix, _bluePointRows, true);
            RenderPointRows(_redPointsMatrix, _redPointRows, false);
        }
    }

    /// <summary>
    /// Rebuilds the panel from the row list each time, oldest row at the top.
    /// </summary>
    private void RenderPointRows(StackPanel targetPanel, IReadOnlyList<PointWindowRow> rows, bool isBlue)
    {
        targetPanel.Children.Clear();

        foreach (var row in rows)
        {
            targetPanel.Children.Add(CreatePointRowGrid(row, isBlue));
        }
    }

    /// <summary>
    /// One grid row with four auto columns: the cells for Judge1, Judge2 and Judge3, then the point
    /// cell. All four use the same icon.
    /// </summary>
    private Grid CreatePointRowGrid(PointWindowRow row, bool isBlue)
    {
        var grid = new Grid
        {
            Margin = new Thickness(0, 0, 0, 2)
        };

        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var indicatorSource = GetIndicatorImage(row.HitType, isBlue);

        grid.Children.Add(CreateJudgeCellImage(row, DeviceEnum.Judge1, indicatorSource, 0));
        grid.Children.Add(CreateJudgeCellImage(row, DeviceEnum.Judge2, indicatorSource, 1));
        grid.Children.Add(CreateJudgeCellImage(row, DeviceEnum.Judge3, indicatorSource, 2));
        grid.Children.Add(CreatePointCellImage(row, indicatorSource, 3));

        return grid;
    }

    /// <summary>
    /// A judge cell is shown only when that judge pressed during this row's window. Hidden rather
    /// than Collapsed keeps the cell's width, so the columns line up across rows.
    /// </summary>
    private UIElement CreateJudgeCellImage(PointWindowRow row, DeviceEnum judge, ImageSource source, int column)
    {
        var image = new Image
        {
            Width = 30,
            Height = 30,
            Stretch = System.Windows.Media.Stretch.Uniform,
            Margin = new Thickness(0, 0, 2, 0),
            Source = source,
            Visibility = row.Judges.Contains(judge) ? Visibility.Visible : Visibility.Hidden
        };

        Grid.SetColumn(image, column);
        return image;
    }

    /// <summary>
    /// The point cell is shown once the row has a recorded point. It is hidden but keeps its space
    /// until then.
    /// </summary>
    private UIElement CreatePointCellImage(PointWindowRow row, ImageSource source, int column)
    {
        var image = new Image
        {
            Width = 30,
            Height = 30,
            Stretch = System.Windows.Media.Stretch.Uniform,
            Margin = new Thickness(0, 0, 0, 0),
            Source = source,
            Visibility = row.HasPoint ? Visibility.Visible : Visibility.Hidden
        };
        Grid.SetColumn(image, column);
        return image;
    }

    /// <summary>
    /// Turns a hit entry into a matrix kind. Any value other than Punch, Head or Body maps to None
    /// and is skipped by both add methods.
    /// </summary>
    private static JudgeHitType GetPointHitType(HitEnum hitEnum)
    {
        return hitEnum switch
        {
            HitEnum.Punch => JudgeHitType.Punch,
            HitEnum.Head => JudgeHitType.Head,
            HitEnum.Body => JudgeHitType.Body,
            _ => JudgeHitType.None
        };
    }

    /// <summary>
    /// Only stores the scale in _scale. Nothing else in the code shown reads it.
    /// </summary>
    public void ScaleLabels(float scale)
    {
        _scale = scale;
    }

    /// <summary>
    /// Fills and shows the result banner. The winner's flag or logo comes from AthleteWinner. When
    /// that is None, the side is worked out from the exact colour passed in, and _secondScreen
    /// decides which side that colour stands for.
    /// </summary>
    private void ShowWinner(string criteriaVictory, string name, Color color, bool finish = false)
    {
        ILabelsWinner labelsWinner = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsWinner;

        // Round counts on the banner are written as blue then red, with no mirroring.
        lblMatchResult.Text = "MATCH " + CurrentMatch.MatchNumber + " RESULT";
        lblWinnerText.Text = labelsWinner.Winner;
        lblWinnerBlueRounds.Text = CurrentMatch.BlueRoundsWin.ToString();
        lblWinnerRedRounds.Text = CurrentMatch.RedRoundsWin.ToString();
        lblAthlete.Text = name;
        lblAthleteContainer.Background = new SolidColorBrush(color);

        // Set winner flag
        string winnerSigla = string.Empty;
        byte[] winnerLogo = null;
        if (CurrentMatch.AthleteWinner == AthleteWinnerEnum.Blue)
        {
            winnerSigla = CurrentMatch.BlueSigla;
            winnerLogo = CurrentMatch.BlueLogoAcademia;
        }
        else if (CurrentMatch.AthleteWinner == AthleteWinnerEnum.Red)
        {
            winnerSigla = CurrentMatch.RedSigla;
            winnerLogo = CurrentMatch.RedLogoAcademia;
        }
        else
        {
            // Fallback: determinar pelo color
            if (color.R == 0 && color.G == 70 && color.B == 200)
            {
                // Any colour other than the two exact shades leaves the code empty and the logo
                // null, so LoadFlagOrLogo leaves the current flag image unchanged.
                winnerSigla = _secondScreen ? CurrentMatch.RedSigla : CurrentMatch.BlueSigla;
                winnerLogo = _secondScreen ? CurrentMatch.RedLogoAcademia : CurrentMatch.BlueLogoAcademia;
            }
            else if (color.R == 214 && color.G == 0 && color.B == 0)
            {
                winnerSigla = _secondScreen ? CurrentMatch.BlueSigla : CurrentMatch.RedSigla;
                winnerLogo = _secondScreen ? CurrentMatch.BlueLogoAcademia : CurrentMatch.RedLogoAcademia;
            }
        }
        LoadFlagOrLogo(imgWinnerFlag, winnerSigla, winnerLogo);

        panelWinner.Visibility = Visibility.Visible;
        // The banner hides itself after 2 seconds in every case except a finished match on the
        // second screen, where it stays up.
        if (!finish || (finish && !_secondScreen))
        {
            // The continuation runs on a thread-pool thread, so hiding the panel is passed back to
            // the UI thread through the dispatcher.
            Task.Delay(2000).ContinueWith(task =>
            {
                base.Dispatcher.Invoke(() =>
                {
                    panelWinner.Visibility = Visibility.Collapsed;
                });
            });
        }
    }

    /// <summary>
    /// Observer callback from the attached serial connections. It may arrive on a non-UI thread, so
    /// any work is posted to the dispatcher with BeginInvoke and errors are dropped.
    /// </summary>
    public void Update(FrameRecept frameRecept)
    {
        try
        {
            base.Dispatcher.BeginInvoke(() =>
            {
            });
        }
        catch { }
    }

    /// <summary>
    /// Shows the gray picture, then after one 100 ms tick switches to the colour picture and leaves
    /// it there. The test panel therefore marks which sensors have fired until it is reset.
    /// </summary>
    private void FlashSensorImage(System.Windows.Controls.Image alvo, BitmapSource imagemCinza, BitmapSource imagemColorida)
    {
        if (alvo == null || imagemCinza == null || imagemColorida == null) return;

        alvo.Source = imagemCinza;

        var timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(100)
        };

        // The timer stops itself inside its first tick, so the switch runs once. A DispatcherTimer
        // created on the UI thread also ticks on the UI thread.
        timer.Tick += (_, _) =>
        {
            timer.Stop();
            alvo.Source = imagemColorida;
        };

        timer.Start();
    }

    // ==================== HARDWARE TEST ====================
    public void ShowHardwareTest()
    {
        // Carregar imagens de sensores
        LoadSensorImages();

        // Resetar cores dos joystick buttons
        ResetJoystickButtons();

        // Sensor pictures and joystick dots are reset before the panel appears, so every test
        // starts from the gray state. Only the main screen gets a reset button.
        panelHardwareTest.Visibility = Visibility.Visible;

        // Se é segundo painel (visualização), esconder botão de reset
        if (_secondScreen)
            bttnResetTest.Visibility = Visibility.Collapsed;
        else
            bttnResetTest.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Hides the panel only. The flash handlers check this visibility and ignore signals while the
    /// panel is hidden.
    /// </summary>
    public void HideHardwareTest()
    {
        panelHardwareTest.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Sets every sensor picture back to gray and every joystick dot back to dark gray.
    /// </summary>
    private void bttnResetTest_Click(object sender, RoutedEventArgs e)
    {
        LoadSensorImages();
        ResetJoystickButtons();
    }

    /// <summary>
    /// Loads the colour sensor pictures, builds gray copies of them and puts the gray copies on the
    /// test panel. If an exception is thrown, the fields set before it keep their new values and
    /// the rest stay as they were.
    /// </summary>
    private void LoadSensorImages()
    {
        try
        {
            _blueBodyImage = LoadImage("Resources/Sensors/blue_body.png");
            _redBodyImage = LoadImage("Resources/Sensors/red_body.png");
            _blueHeadImage = LoadImage("Resources/Sensors/blue_head.png");
            _redHeadImage = LoadImage("Resources/Sensors/red_head.png");

            _blueBodyGrayImage = ConvertToGrayscale(_blueBodyImage);
            _redBodyGrayImage = ConvertToGrayscale(_redBodyImage);
            _blueHeadGrayImage = ConvertToGrayscale(_blueHeadImage);
            _redHeadGrayImage = ConvertToGrayscale(_redHeadImage);

            // Inicializar com imagens cinza
            picBlueBodyTest.Source = _blueBodyGrayImage;
            picRedBodyTest.Source = _redBodyGrayImage;
            picBlueHeadTest.Source = _blueHeadGrayImage;
            picRedHeadTest.Source = _redHeadGrayImage;
        }
        catch { }
    }

    /// <summary>
    /// Builds a pack URI for a path relative to the application's resources. The image comes from
    /// the resources, not from the disk.
    /// </summary>
    private BitmapSource LoadImage(string path)
    {
        // Use pack URI to look inside the compiled assembly resources
        return new BitmapImage(new Uri("pack://application:,,,/" + path));
    }

    /// <summary>
    /// Returns a gray copy with the same size, DPI and format. A null source gives null.
    /// </summary>
    private BitmapSource ConvertToGrayscale(BitmapSource source)
    {
        if (source == null) return null;

        // Bytes per row, rounded up to whole bytes. A 30-pixel-wide 32-bit image gives (30 * 32 +
        // 7) / 8 = 120.
        int stride = (source.PixelWidth * source.Format.BitsPerPixel + 7) / 8;
        byte[] pixels = new byte[stride * source.PixelHeight];

        source.CopyPixels(pixels, stride, 0);

        // Moves 4 bytes at a time, so a 32-bit format with four bytes per pixel is expected. The
        // fourth byte of each pixel is copied unchanged.
        for (int i = 0; i < pixels.Length; i += 4)
        {
            // The first three bytes are weighted 0.299, 0.587 and 0.114, and the sum, which stays
            // below 256, is written back to all three bytes.
            byte gray = (byte)(pixels[i] * 0.299 + pixels[i + 1] * 0.587 + pixels[i + 2] * 0.114);
            pixels[i] = gray;
            pixels[i + 1] = gray;
            pixels[i + 2] = gray;
        }

        return BitmapSource.Create(source.PixelWidth, source.PixelHeight, source.DpiX, source.DpiY,
            source.Format, source.Palette, pixels, stride);
    }

    /// <summary>
    /// Lights one joystick dot, found by a name built from the judge number (1 to 3) and button
    /// number (1 to 3), for 200 ms, then puts back the brush it had before. If no element has that
    /// name, nothing happens.
    /// </summary>
    private async void FlashJoystickButton(int judgeNumber, int buttonNumber, bool isRed)
    {
        try
        {
            var btnName = isRed ? $"btnRedJoy{judgeNumber}_{buttonNumber}" : $"btnBlueJoy{judgeNumber}_{buttonNumber}";
            var btn = FindName(btnName) as Ellipse;

            if (btn != null)
            {
                var originalBrush = btn.Fill;
                var flashBrush = isRed ? new SolidColorBrush(Color.FromRgb(255, 0, 0)) : new SolidColorBrush(Color.FromRgb(0, 0, 255));

                btn.Fill = flashBrush;
                // The await continues on the UI thread it was started from, so putting the brush
                // back is allowed.
                await Task.Delay(200);
                btn.Fill = originalBrush;
            }
        }
        catch { }
    }

    /// <summary>
    /// Can be called from any thread. The work is posted to the UI thread and does nothing unless
    /// the test panel is visible.
    /// </summary>
    public void FlashJoystickHardwareTest(DeviceEnum juiz, HitEnum golpe, AthleteWinnerEnum atleta)
    {
        try
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                if (panelHardwareTest.Visibility != Visibility.Visible)
                    return;

                // Mapear juiz para número (1, 2 ou 3)
                int judgeNumber = juiz switch
                {
                    DeviceEnum.Judge1 => 1,
                    DeviceEnum.Judge2 => 2,
                    DeviceEnum.Judge3 => 3,
                    _ => 0
                };

                // Devices other than the three judges have no joystick on the panel.
                if (judgeNumber == 0)
                    return;

                // Mapear golpe para número do botão do joystick
                // Botão 1 = Soco (Punch)
                // Botão 2 = Corpo (Body) ou Corpo inválido (BodyInvalid)
                // Botão 3 = Cabeça (Head)
                int buttonNumber = golpe switch
                {
                    HitEnum.Punch => 1,   // Soco -> Botão 1
                    HitEnum.Body => 2,    // Corpo -> Botão 2
                    HitEnum.Head => 3,    // Cabeça -> Botão 3
                    HitEnum.BodyTech => 2, // Corpo inválido -> Botão 2 (mesmo lugar onde registra o corpo)
                    _ => 0
                };

                if (buttonNumber == 0)
                    return;

                FlashJoystickButton(judgeNumber, buttonNumber, atleta == AthleteWinnerEnum.Red);
            });
        }
        catch { }
    }

    /// <summary>
    /// Can be called from any thread. A body or body-tech hit lights that side's body picture, a
    /// head or head-tech hit lights its head picture, and any other hit is ignored.
    /// </summary>
    public void FlashSensorHardwareTest(AthleteWinnerEnum atleta, HitEnum golpe)
    {
        try
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                if (panelHardwareTest.Visibility != Visibility.Visible)
                    return;

                // Every value other than Red counts as the blue side.
                var isRed = atleta == AthleteWinnerEnum.Red;

                // Corpo (Body) ou Corpo Inválido (BodyInvalid) - mesma imagem
                if ((golpe == HitEnum.Body || golpe == HitEnum.BodyTech))
                {
                    if (isRed)
                        FlashSensorImage(picRedBodyTest, _redBodyGrayImage, _redBodyImage);
                    else
                        FlashSensorImage(picBlueBodyTest, _blueBodyGrayImage, _blueBodyImage);
                }
                // Cabeça (Head) ou Cabeça Inválida (HeadInvalid) - mesma imagem
                else if ((golpe == HitEnum.Head || golpe == HitEnum.HeadTech))
                {
                    if (isRed)
                        FlashSensorImage(picRedHeadTest, _redHeadGrayImage, _redHeadImage);
                    else
                        FlashSensorImage(picBlueHeadTest, _blueHeadGrayImage, _blueHeadImage);
                }
            });
        }
        catch { }
    }

    /// <summary>
    /// Paints the nine joystick dots of each colour dark gray. Names that are not found are
    /// skipped.
    /// </summary>
    private void ResetJoystickButtons()
    {
        try
        {
            // One brush object is shared by all eighteen dots.
            var grayBrush = new SolidColorBrush(Color.FromRgb(51, 51, 51));

            for (int judge = 1; judge <= 3; judge++)
            {
                for (int btn = 1; btn <= 3; btn++)
                {
                    var redName = $"btnRedJoy{judge}_{btn}";
                    var blueName = $"btnBlueJoy{judge}_{btn}";

                    var redBtn = FindName(redName) as Ellipse;
                    var blueBtn = FindName(blueName) as Ellipse;

                    if (redBtn != null) redBtn.Fill = grayBrush;
                    if (blueBtn != null) blueBtn.Fill = grayBrush;
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// Detaches from the same five connections that were attached in the constructor, so frames
    /// from them no longer reach Update.
    /// </summary>
    public void CleanUp()
    {
        SerialConnection.GetInstance(0).Detach(this);
        SerialConnection.GetInstance(1).Detach(this);
        SerialConnection.GetInstance(2).Detach(this);
        SerialConnection.GetInstance(3).Detach(this);
        SerialConnection.GetInstance(4).Detach(this);
    }
}
