/*
 * Shows a second window for the same match, fills a monitor other than the one holding the
 * application's main window, and turns key presses into calls on the match service. The
 * constructor builds the score view in second-screen mode, embeds it, and waits for Loaded before
 * placing the window. SetCurrentMatch and ScaleLabels pass changes on to that view. Key handling
 * depends on the global OldVersion rule. When it is set, number, function and letter keys register
 * judge presses and points. Otherwise only confirmed Gam-Jeom penalties are offered.
 */
using CrossCutting.Settings;
using Domain.Entities;
using Domain.Enums;
using Service;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CM = Domain.Entities.CurrentMatch;

namespace Application.View
{
    /// <summary>
    /// Lógica de interacción para FrmSecondScreen.xaml
    /// </summary>
    public partial class FrmSecondScreen : Window
    {
        /// <summary>
        /// Score view shown in panelScore; readonly and created in the constructor, so the same
        /// instance receives every later match and scale change.
        /// </summary>
        public readonly FrmScore _formScore;
        /// <summary>
        /// Match state the key handler reads to decide whether a Gam-Jeom may be offered; replaced
        /// by SetCurrentMatch.
        /// </summary>
        private CM _currentMatch;
        /// <summary>
        /// Target of every key command; replaced by SetCurrentMatch.
        /// </summary>
        private MatchServiceBase _matchService;

        public FrmSecondScreen(CM currentMatch, MatchServiceBase matchService)
        {
            InitializeComponent();
            _currentMatch = currentMatch;
            _matchService = matchService;
            // The score view gets the same match object and is told it runs on the second screen.
            _formScore = new FrmScore(currentMatch, secondScreen: true);
            panelScore.Child = _formScore;

            // Configurar la ventana en el segundo monitor cuando se cargue
            this.Loaded += (s, e) => ConfigureSecondaryScreen();
        }

        /// <summary>
        /// Configura la ventana para que aparezca en el segundo monitor
        /// </summary>
        private void ConfigureSecondaryScreen()
        {
            try
            {
                var screens = System.Windows.Forms.Screen.AllScreens;
                // With a single monitor there is nowhere else to go, so the window only maximizes.
                if (screens.Length > 1)
                {
                    // Detect primary screen based on where the main window is located
                    var mainWindow = System.Windows.Application.Current.MainWindow;
                    System.Windows.Forms.Screen primaryScreen = null;
                    // Screen usa píxeles del dispositivo; Left/Top/Width/Height de WPF, unidades independientes
                    var dispositivo = PresentationSource.FromVisual(this).CompositionTarget;

                    // Screen works in device pixels while WPF Left and Top are device-independent
                    // units, so the main window's corner is converted with this window's DPI
                    // transform before the search.
                    if (mainWindow != null)
                    {
                        // At a 1.5 scale, a main window at Left 100, Top 40 becomes pixel 150, 60,
                        // truncated to int and tested against each working area; a corner inside
                        // no working area leaves primaryScreen null.
                        Point main = dispositivo.TransformToDevice.Transform(new Point(mainWindow.Left, mainWindow.Top));

                        // Find the screen that contains the main window's position
                        primaryScreen = screens.FirstOrDefault(s =>
                            s.WorkingArea.Contains((int)main.X, (int)main.Y));
                    }

                    // Fallback to system primary if detection fails
                    if (primaryScreen == null)
                    {
                        // Used when there is no main window or its corner lies in no working area.
                        primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;
                    }

                    // Select the screen that is different from the primary one
                    var secondaryScreen = screens.FirstOrDefault(s => s != primaryScreen) ?? screens[0];

                    // Configurar manualmente las coordenadas
                    this.WindowState = WindowState.Normal; // Temporalmente en Normal
                    // Position is set while the window is Normal with manual placement, because a
                    // maximized window does not take Left and Top; maximizing afterwards fills the
                    // monitor it now sits on.
                    this.WindowStartupLocation = WindowStartupLocation.Manual;

                    // Converts the chosen screen's pixel bounds back to WPF units; at a 1.5 scale
                    // a 1920 by 1080 screen at pixel 1920, 0 gives Left 1280, Top 0, Width 1280,
                    // Height 720, and the size can pass through as a point because the transform
                    // only scales.
                    Point topLeft = dispositivo.TransformFromDevice.Transform(new Point(secondaryScreen.Bounds.Left, secondaryScreen.Bounds.Top));
                    Point size = dispositivo.TransformFromDevice.Transform(new Point(secondaryScreen.Bounds.Width, secondaryScreen.Bounds.Height));
                    this.Left = topLeft.X;
                    this.Top = topLeft.Y;
                    this.Width = size.X;
                    this.Height = size.Y;

                    // Maximizar después de establecer la posición
                    this.WindowState = WindowState.Maximized;

                    System.Diagnostics.Debug.WriteLine($"Secondary screen configured (distinct from primary): Left={this.Left}, Top={this.Top}, Width={this.Width}, Height={this.Height}");
                }
                else
                {
                    // Si solo hay un monitor, maximizar en el primero
                    this.WindowState = WindowState.Maximized;
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including one from a missing presentation source or
                // composition target, ends in a plain maximize wherever the window already is.
                System.Diagnostics.Debug.WriteLine($"Error configurando pantalla secundaria: {ex.Message}");
                // Si falla, maximizar en la pantalla actual
                this.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// The score view is updated first, then the fields the key handler reads, so later key
        /// presses act on the new match and service.
        /// </summary>
        public void SetCurrentMatch(CM currentMatch, MatchServiceBase matchService)
        {
            if (_formScore != null) { _formScore.SetCurrentMatch(currentMatch); }
            _matchService = matchService;
            _currentMatch = currentMatch;
        }

        public void SetLogo()
        {
        }

        /// <summary>
        /// Only the embedded score view is scaled; this window's own elements are left as they are.
        /// </summary>
        public void ScaleLabels(float scaleY)
        {
            if (_formScore != null) { _formScore.ScaleLabels(scaleY); }
        }

        /// <summary>
        /// Enter, Space and NumPad1 work in both modes, the remaining keys depend on GlobalRules
        /// OldVersion, and Shift+F12 opens the log window in either mode.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _matchService.Run();
            }
            else if (e.Key == Key.Space)
            {
                _matchService.RunOrPause();
            }
            else if (e.Key == Key.NumPad1)
            {
                _matchService.KyeShiTime();
            }
            // Judge keys: D1 to D4 for Judge1, F1 to F4 for Judge2, D5 to D8 for Judge3, each
            // group ordered blue punch, red punch, blue body tech, red body tech.
            if (GlobalRules.GetInstance().OldVersion)
            {
                //Dispositivo 5
                if (e.Key == Key.D1) { _matchService.DevicePressPunch(DeviceEnum.Judge1, AthleteWinnerEnum.Blue); }
                if (e.Key == Key.D2) { _matchService.DevicePressPunch(DeviceEnum.Judge1, AthleteWinnerEnum.Red); }
                if (e.Key == Key.D3) { _matchService.DevicePressBodyTech(DeviceEnum.Judge1, AthleteWinnerEnum.Blue); }
                if (e.Key == Key.D4) { _matchService.DevicePressBodyTech(DeviceEnum.Judge1, AthleteWinnerEnum.Red); }
                //Dispositivo 6
                if (e.Key == Key.F1) { _matchService.DevicePressPunch(DeviceEnum.Judge2, AthleteWinnerEnum.Blue); }
                if (e.Key == Key.F2) { _matchService.DevicePressPunch(DeviceEnum.Judge2, AthleteWinnerEnum.Red); }
                if (e.Key == Key.F3) { _matchService.DevicePressBodyTech(DeviceEnum.Judge2, AthleteWinnerEnum.Blue); }
                if (e.Key == Key.F4) { _matchService.DevicePressBodyTech(DeviceEnum.Judge2, AthleteWinnerEnum.Red); }
                //Dispositivo 7
                if (e.Key == Key.D5) { _matchService.DevicePressPunch(DeviceEnum.Judge3, AthleteWinnerEnum.Blue); }
                if (e.Key == Key.D6) { _matchService.DevicePressPunch(DeviceEnum.Judge3, AthleteWinnerEnum.Red); }
                if (e.Key == Key.D7) { _matchService.DevicePressBodyTech(DeviceEnum.Judge3, AthleteWinnerEnum.Blue); }
                if (e.Key == Key.D8) { _matchService.DevicePressBodyTech(DeviceEnum.Judge3, AthleteWinnerEnum.Red); }
                //
                if (e.Key == Key.Q || e.Key == Key.F8) { _matchService.AddBlueBodyPoint(true); }
                else if (e.Key == Key.W) { _matchService.AddBlueHeadPoint(true); }
                // Along with Q or F8 for a blue body point and W for a blue head point above, E or
                // F12 adds a red body point and R a red head point.
                if (e.Key == Key.E || e.Key == Key.F12) { _matchService.AddRedBodyPoint(true); }
                else if (e.Key == Key.R) { _matchService.AddRedHeadPoint(true); }

                if (e.Key == Key.I) { _matchService.AddBluePunchPoint(true); }
                else if (e.Key == Key.O) { _matchService.AddRedPunchPoint(true); }
                if (e.Key == Key.T) { _matchService.AddBlueHit(); }
                else if (e.Key == Key.Y) { _matchService.AddRedHit(); }
            }
            else
            {
                // B (blue) and R (red) act only once the match is initialized and outside rest
                // time; those checks come before the MessageBox, so no prompt appears otherwise,
                // and the penalty is added only on Yes.
                if (!_currentMatch.IsNotInitialized && !_currentMatch.IsRestTime && (e.Key == Key.B)
                    && MessageBox.Show("Add Blue Gam-Jeom", "Confirm?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                { _matchService.AddBlueGamJeom(null); }
                else if (!_currentMatch.IsNotInitialized && !_currentMatch.IsRestTime && e.Key == Key.R &&
                    MessageBox.Show("Add Red Gam-Jeom", "Confirm?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                { _matchService.AddRedGamJeom(null); }
            }
            // Shift must be the only modifier; each press opens a new log window, and with
            // OldVersion set the same F12 press has already added a red body point above.
            if (Keyboard.Modifiers == ModifierKeys.Shift && e.Key == Key.F12)
            {
                FrmLogs frmLogs = new();
                frmLogs.Show();
            }
        }
    }
}
