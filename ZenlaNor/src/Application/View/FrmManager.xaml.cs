/*
 * Runs the operator's main window for a match scoreboard. It loads the saved rules from the
 * database into the GlobalRules singleton, builds a CurrentMatch and a match service through
 * MatchFactory, and hosts a FrmScore view of that match. Input comes from three joystick engines,
 * from the keyboard and from five SerialConnection instances that this window observes. Each input
 * goes to the match service while a round runs, or to the hardware-test flashes when the service
 * is in test mode. Match PropertyChanged events and throttled sensor frames drive which buttons
 * are enabled and how the sensor icons and battery labels look. Replacing the match through the
 * manager dialog swaps the service, the event subscription and every view that shares the match.
 */
using Application.Joysticks;
using Application.Joysticks.Events;
using Application.Patterns.Factory;
using Application.Services;
using Application.Views;
using CrossCutting.Patterns.ObserverPattern;
using CrossCutting.Settings;
using CrossCutting.Settings.Labels.Interfaces;
using Data;
using Domain.Entities;
using Domain.Enums;
using Domain.Settings;
using Microsoft.EntityFrameworkCore;
using Service;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Brushes = System.Windows.Media.Brushes;
using ComboBox = System.Windows.Controls.ComboBox;
using Image = System.Windows.Controls.Image;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;

namespace Application.View
{
    public partial class FrmManager : Window, IObserver
    {
        /// <summary>
        /// Full-colour sensor pictures, loaded once from the program folder. They stay null when
        /// the file is missing. The grey versions are made from them again on every indicator
        /// refresh.
        /// </summary>
        private BitmapSource? _blueBodyImage;
        private BitmapSource? _redBodyImage;
        private BitmapSource? _blueHeadImage;
        private BitmapSource? _redHeadImage;
        /// <summary>
        /// Last battery percentage reported for each sensor, where -1 means nothing has been
        /// reported yet. UpdateBatteryIndicator shows -1 as "--".
        /// </summary>
        private int _blueBodyBattery = -1;
        private int _redBodyBattery = -1;
        private int _blueHeadBattery = -1;
        private int _redHeadBattery = -1;
        /// <summary>
        /// Time of the last sensor UI refresh, in UTC. Update compares it with the current time to
        /// allow at most one refresh every 120 ms.
        /// </summary>
        private DateTime _lastSensorUiUpdate = DateTime.MinValue;
        /// <summary>
        /// Flag that is 0 or 1 and is set with Interlocked. It is 1 while a sensor refresh sits
        /// queued on the dispatcher, so frames from several serial threads cannot queue a second
        /// one at the same time.
        /// </summary>
        private int _sensorUiUpdateScheduled;
        private readonly FrmScore _formScore;
        private MatchServiceBase? _matchService;
        private CurrentMatch? _currentMatch;
        /// <summary>
        /// Optional external display. It is null while closed, and every call through it uses ?. so
        /// the code works without it.
        /// </summary>
        private FrmSecondScreen? _secondScreen;

        /// <summary>
        /// Static flag that lets Window_Closing skip the exit confirmation when it is set.
        /// </summary>
        public static bool Fechar { get; set; }

        public FrmManager()
        {
            this.InitializeComponent();
            this.Title = $"OblaBex Score v{Assembly.GetExecutingAssembly().GetName().Version}";

            try
            {
                // Must run before the CurrentMatch below is built, because that match copies its
                // rules from GlobalRules.GeneralConfiguration. If loading throws, the message is
                // shown and construction goes on with whatever GlobalRules already holds.
                this.LoadInitialConfig();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // Stays disabled until the first match PropertyChanged, where the handler enables it
            // only in the not-initialized, paused or finished states.
            this.bttnHardwareTest.IsEnabled = false;

            // Registers this window as observer of serial instances 0 to 4, the same five
            // instances that UpdateSensorIndicators polls. Each received frame then arrives
            // through Update.
            SerialConnection.GetInstance(0).Attach(this);
            SerialConnection.GetInstance(1).Attach(this);
            SerialConnection.GetInstance(2).Attach(this);
            SerialConnection.GetInstance(3).Attach(this);
            SerialConnection.GetInstance(4).Attach(this);

            // Starts with an empty match whose rules are a snapshot of the general configuration.
            // IsConfigured is false, so Start Round and Scoreboard refuse to act until a match is
            // chosen in the match manager.
            _currentMatch = new(new()
                {
                    DifferentialScore = GlobalRules.GetInstance().GeneralConfiguration.DifferentialScore,
                    MaxGamJeom = GlobalRules.GetInstance().GeneralConfiguration.MaxGamJeom,
                    Rounds = GlobalRules.GetInstance().GeneralConfiguration.Rounds,
                    RoundTime = GlobalRules.GetInstance().GeneralConfiguration.RoundTime,
                    KyeShiTime = GlobalRules.GetInstance().GeneralConfiguration.KyeShiTime,
                    RestTime = GlobalRules.GetInstance().GeneralConfiguration.RestTime,
                    GoldenRoundTime = GlobalRules.GetInstance().GeneralConfiguration.GoldenRoundTime,
                    VictoryCriteria = GlobalRules.GetInstance().GeneralConfiguration.VictoryCriteria,
                })
            {
                IsConfigured = false,
            };

            // The subscription made here is the one that BttnMatchManager_Click removes and adds
            // again when the match is replaced.
            _currentMatch.PropertyChanged += this._currentMatch_PropertyChanged;

            MatchFactory matchFactory = new MatchFactory(_currentMatch);
            // CreateMatch is called with false both here and when the match is replaced.
            this._matchService = matchFactory.CreateMatch(false);

            // These are static hooks on MatchServiceBase, so they are shared by every service the
            // factory creates. RequestRoundWinner routes the round-winner question to this
            // window's dialog, and the sound hooks point to PlayerService, whose sounds are
            // preloaded next.
            MatchServiceBase.RequestRoundWinner = this.RequestRoundWinner;
            MatchServiceBase.PlayBoong = PlayerService.PlayBoong;
            MatchServiceBase.PlayDeduction = PlayerService.PlayDeduction;
            MatchServiceBase.PlayHitBody = PlayerService.PlayHitBody;
            MatchServiceBase.PlayHitHead = PlayerService.PlayHitHead;
            MatchServiceBase.PlayMboong = PlayerService.PlayMboong;
            PlayerService.Preload();

            this._formScore = new FrmScore(_currentMatch);
            // The score view is hosted inside panelScore and reads the same CurrentMatch object as
            // this window.
            this.panelScore.Child = this._formScore;

            // Gives the OVR service the same match object. BttnMatchManager_Click repeats this
            // call whenever the match is replaced.
            OvrService.Instancia.SetCurrentMatch(_currentMatch);

            this.SetLogo();
            // Must come after _currentMatch is assigned, because ConfiguraLabels reads
            // _currentMatch.IsConfigured through a null-forgiving access.
            this.ConfiguraLabels();

            LoadSensorImages();

            // One engine per judge controller, numbered 1 to 3. All three share one handler, which
            // tells them apart through e.Instance.
            ControllerEngine controllerEngine = new ControllerEngine(1);
            controllerEngine.Action += Controller_Action;
            ControllerEngine controllerEngine2 = new ControllerEngine(2);
            controllerEngine2.Action += Controller_Action;
            ControllerEngine controllerEngine3 = new ControllerEngine(3);
            controllerEngine3.Action += Controller_Action;

            // The update check runs silently once the window has loaded. The service is disposed
            // when the handler finishes.
            this.Loaded += async (_, _) =>
            {
                // Verifica se há atualizações disponíveis ao iniciar o programa.
                using var updateService = new UpdateService();
                await updateService.CheckAndPromptForUpdateAsync(silencioso: true);
            };
        }

        /// <summary>
        /// Turns a joystick event into a judge action. Events are ignored unless a round is running
        /// or hardware test mode is on. The device and the raw state are then looked up in the
        /// configured button table.
        /// </summary>
        private void Controller_Action(object? sender, ActionEventArgs e)
        {
            if (!_currentMatch!.IsRunning && !_matchService!.HardwareTest)
            {
                return;
            }

            // An instance outside 1 to 3 falls back to Judge1 in GetJudgeDevice.
            DeviceEnum deviceEnum = GetJudgeDevice(e.Instance);
            // The first button matches on all three of joystick, value and offset. Any state that
            // is not configured, such as a release that has no entry, gives null and is dropped.
            Domain.Entities.Button? button = GlobalRules.GetInstance().JoystickConfiguration.Buttons.FirstOrDefault(
                x => x.Joystick == deviceEnum && x.Value == e.JoystickState.Value && x.JoystickOffset == e.JoystickState.Offset);

            if (button is null)
            {
                return;
            }

            this.AcionarGolpeJuiz(deviceEnum, button.HitEnum, button.AthleteWinnerEnum);
        }

        /// <summary>
        /// Shared path for judge input from joysticks and from the number and function keys in
        /// old-version mode. While a round is running, only Punch, Body and BodyTech reach the
        /// match service, tagged with the judge device so the service can count judge agreement.
        /// Any other hit kind is ignored. In hardware test mode the same input only flashes the
        /// indicator on the main and second screens and scores nothing.
        /// </summary>
        private void AcionarGolpeJuiz(DeviceEnum deviceEnum, HitEnum golpe, AthleteWinnerEnum atleta)
        {
            if (_currentMatch!.IsRunning)
            {
                switch (golpe)
                {
                    case HitEnum.Punch:
                        this._matchService.DevicePressPunch(deviceEnum, atleta);
                        break;
                    case HitEnum.Body:
                        this._matchService.DevicePressBody(deviceEnum, atleta);
                        break;
                    case HitEnum.BodyTech:
                        this._matchService.DevicePressBodyTech(deviceEnum, atleta);
                        break;
                }
            }
            else if (_matchService!.HardwareTest)
            {
                this._formScore.FlashJoystickHardwareTest(deviceEnum, golpe, atleta);
                this._secondScreen?._formScore.FlashJoystickHardwareTest(deviceEnum, golpe, atleta);
            }
        }

        /// <summary>
        /// Scoring for points entered directly from the keyboard, not from judges. Body, Head and
        /// Punch call the Add*Point methods with true. Hit calls AddBlueHit or AddRedHit. A
        /// BodyTech value adds nothing here.
        /// </summary>
        private void AcionarPontoOperador(AthleteWinnerEnum atleta, HitEnum golpe)
        {
            if (_currentMatch!.IsRunning)
            {
                // Any value other than Blue, including a value that names no athlete, is treated
                // as red in the branches below.
                bool blue = atleta == AthleteWinnerEnum.Blue;
                switch (golpe)
                {
                    case HitEnum.BodyTech:
                        break;
                    case HitEnum.Body:
                        if (blue)
                        {
                            _matchService.AddBlueBodyPoint(true);
                        }
                        else
                        {
                            _matchService.AddRedBodyPoint(true);
                        }

                        break;
                    case HitEnum.Head:
                        if (blue)
                        {
                            _matchService.AddBlueHeadPoint(true);
                        }
                        else
                        {
                            _matchService.AddRedHeadPoint(true);
                        }

                        break;
                    case HitEnum.Punch:
                        if (blue)
                        {
                            _matchService.AddBluePunchPoint(true);
                        }
                        else
                        {
                            _matchService.AddRedPunchPoint(true);
                        }

                        break;
                    case HitEnum.Hit:
                        if (blue)
                        {
                            _matchService.AddBlueHit();
                        }
                        else
                        {
                            _matchService.AddRedHit();
                        }

                        break;
                }
            }
            else if (_matchService!.HardwareTest)
            {
                this._formScore.FlashSensorHardwareTest(atleta, golpe);
                this._secondScreen?._formScore.FlashSensorHardwareTest(atleta, golpe);
            }
        }

        /// <summary>
        /// Maps a controller engine number to its judge. For example, instance 2 gives Judge2, and
        /// any number outside 1 to 3 gives Judge1.
        /// </summary>
        private static DeviceEnum GetJudgeDevice(int instance) => instance switch
        {
            1 => DeviceEnum.Judge1,
            2 => DeviceEnum.Judge2,
            3 => DeviceEnum.Judge3,
            _ => DeviceEnum.Judge1
        };

        /// <summary>
        /// Reads the first GlobalRules row and its MatchConfiguration from the database and copies
        /// every value into the GlobalRules singleton. ExternalSyncPersistence then loads its file
        /// settings into the same instance.
        /// </summary>
        private void LoadInitialConfig()
        {
            using BaseContext baseContext = new BaseContext();
            GlobalRulesModel? globalRules = baseContext.GlobalRules
                .Include(x => x.MatchConfiguration)
                .FirstOrDefault();

            // On an empty table a default row is created and saved, so later starts read the same
            // values. Times are stored as DateTime values built from the zero DateTime, so only
            // their time part matters; for example, RoundTime holds 1 minute 30 seconds.
            if (globalRules is null)
            {
                globalRules = new GlobalRulesModel()
                {
                    Language = LanguageEnum.Portuguese,
                    Logo = [],
                    OldVersion = false,
                    MatchConfiguration = new MatchConfiguration()
                    {
                        DifferentialScore = 12,
                        MaxGamJeom = 5,
                        Rounds = 3,
                        RoundTime = new DateTime().AddMinutes(1).AddSeconds(30),
                        KyeShiTime = new DateTime().AddMinutes(1),
                        RestTime = new DateTime().AddMinutes(1),
                        GoldenRoundTime = new DateTime().AddMinutes(1),
                        BodyLevel = 20,
                        HeadLevel = 1,
                        VictoryCriteria = VictoryCriteriaEnum.Rounds,
                    },
                    HeadPoints = 3,
                    HeadTechPoints = 2,
                    BodyPoints = 2,
                    BodyTechPoints = 2,
                    PunchPoints = 1,
                    JudgesCountToConfirm = 2,
                };
                baseContext.GlobalRules.Add(globalRules);
                baseContext.SaveChanges();
            }

            GlobalRules instance = GlobalRules.GetInstance();
            instance.Language = globalRules.Language;
            // A null or zero-length logo array gives a null Logo instead of an image decoding
            // error.
            if (globalRules.Logo is null || globalRules.Logo.Length == 0)
            {
                instance.Logo = null;
            }
            else
            {
                MemoryStream ms = new MemoryStream(globalRules.Logo, 0, globalRules.Logo.Length); // GDI+ lê o stream enquanto a imagem viver
                instance.Logo = System.Drawing.Image.FromStream(ms, true);
            }

            instance.OldVersion = globalRules.OldVersion;

            instance.HeadPoints = globalRules.HeadPoints;
            instance.HeadTechPoints = globalRules.HeadTechPoints;
            instance.BodyPoints = globalRules.BodyPoints;
            instance.BodyTechPoints = globalRules.BodyTechPoints;
            instance.PunchPoints = globalRules.PunchPoints;
            // A stored 0 is replaced by 2. For example, a row holding 0 gives 2 judges to confirm,
            // while a row holding 3 keeps 3.
            instance.JudgesCountToConfirm = globalRules.JudgesCountToConfirm == 0 ? 2 : globalRules.JudgesCountToConfirm;
            // The joystick button table is kept in the row in serialized form. It is read back and
            // applied to the singleton's JoystickConfiguration, which Controller_Action searches
            // for every joystick event.
            instance.JoystickConfiguration.AplicarDe(
                JoystickConfigSerializer.Desserializar(globalRules.JoystickConfig));

            instance.GeneralConfiguration.DifferentialScore = globalRules.MatchConfiguration.DifferentialScore;
            instance.GeneralConfiguration.MaxGamJeom = globalRules.MatchConfiguration.MaxGamJeom;
            instance.GeneralConfiguration.Rounds = globalRules.MatchConfiguration.Rounds;
            instance.GeneralConfiguration.RoundTime = globalRules.MatchConfiguration.RoundTime;
            instance.GeneralConfiguration.KyeShiTime = globalRules.MatchConfiguration.KyeShiTime;
            instance.GeneralConfiguration.RestTime = globalRules.MatchConfiguration.RestTime;
            instance.GeneralConfiguration.GoldenRoundTime = globalRules.MatchConfiguration.GoldenRoundTime;
            instance.GeneralConfiguration.BodyLevel = globalRules.MatchConfiguration.BodyLevel;
            instance.GeneralConfiguration.HeadLevel = globalRules.MatchConfiguration.HeadLevel;
            instance.GeneralConfiguration.VictoryCriteria = globalRules.MatchConfiguration.VictoryCriteria;

            ExternalSyncPersistence.LoadFromFile(instance);
        }

        /// <summary>
        /// Writes the labels for the current language onto the buttons and status texts. It is
        /// called again after the settings dialog closes, so a language change shows without a
        /// restart. Emoji prefixes and upper case are added here, not in the label set.
        /// </summary>
        public void ConfiguraLabels()
        {
            ILabelsManager labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager;
            this.bttnStartRound.Content = labels.StartRound;
            this.bttnPause.Content = labels.Pause;
            this.bttnTimeout.Content = labels.Timeout;
            this.bttnKyeShi.Content = labels.KyeShi;
            this.bttnMatchLog.Content = labels.MatchLog;
            this.bttnScoreboard.Content = labels.Scoreboard;
            this.bttnEndMatch.Content = labels.EndMatch;
            // The external screen button text depends on whether the second screen is open at that
            // moment.
            this.bttnExternalScreen.Content = _secondScreen is null ? labels.ExternalScreenOff : labels.ExternalScreenOn;
            this.bttnMatchManager.Content = labels.MatchManager.ToUpper();
            this.bttnHardwareTest.Content = labels.HardwareTest.ToUpper();
            this.bttnConfiguration.Content = labels.Configuration.ToUpper();
            this.bttnPotencia.Content = "⚡ " + labels.Potencia.ToUpper();
            this.bttnBuscarAtualizacoes.Content = "🔄 " + labels.CheckUpdates.ToUpper();

            // Reads the live connection state from the serial instances. Update later keeps this
            // text and its colour current.
            this.lblNotConnected.Text = SerialConnection.IsAnyConnected() ? labels.Connected : labels.NotConnected;
            this.lblNotConfigured.Text = _currentMatch!.IsConfigured ? labels.Configured : labels.NotConfigured;
        }

        /// <summary>
        /// Recomputes every state-dependent button from the match flags whenever the match raises
        /// PropertyChanged. Update also calls it with null arguments just to refresh.
        /// Dispatcher.Invoke is synchronous, so a caller on another thread waits until the UI has
        /// changed. Any exception in the refresh is discarded.
        /// </summary>
        private void _currentMatch_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    ILabelsManager labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager;

                    this.iconReadyToStart.Fill = _currentMatch!.IsConfigured ? Brushes.LimeGreen : Brushes.Red;
                    this.lblNotConfigured.Foreground = _currentMatch.IsConfigured ? Brushes.LimeGreen : Brushes.Red;
                    this.lblNotConfigured.Text = _currentMatch.IsConfigured ? labels.Configured : labels.NotConfigured;
                    // The flags give a state table. For example, when the match is paused, Pause,
                    // Timeout, KyeShi, Match Log, Scoreboard, End Match, Configuration, Hardware
                    // Test and all four gam-jeom buttons are enabled. When it is running, only
                    // Pause and the gam-jeom buttons are, and Configuration is disabled.
                    this.bttnStartRound.IsEnabled = _currentMatch.IsReady;
                    this.bttnPause.IsEnabled = _currentMatch.IsRunning || _currentMatch.IsPaused || _currentMatch.IsKyeShi;
                    // During rest time, Timeout is allowed only before the next round is ready.
                    // Once IsReady is set, only Start Round applies.
                    this.bttnTimeout.IsEnabled = _currentMatch.IsPaused || (_currentMatch.IsRestTime && !_currentMatch.IsReady);
                    this.bttnKyeShi.IsEnabled = _currentMatch.IsPaused || _currentMatch.IsKyeShi;
                    this.bttnMatchLog.IsEnabled = _currentMatch.IsPaused || _currentMatch.IsFinished || _currentMatch.IsKyeShi;
                    this.bttnScoreboard.IsEnabled = _currentMatch.IsPaused || _currentMatch.IsRestTime || _currentMatch.IsFinished || _currentMatch.IsKyeShi;
                    this.bttnEndMatch.IsEnabled = _currentMatch.IsPaused && !_currentMatch.IsFinished;
                    // A new match may be chosen only before any match starts or after the current
                    // one has finished.
                    this.bttnMatchManager.IsEnabled = _currentMatch.IsNotInitialized || _currentMatch.IsFinished;
                    this.bttnConfiguration.IsEnabled = !_currentMatch.IsRunning;
                    this.bttnHardwareTest.IsEnabled = _currentMatch.IsNotInitialized || _currentMatch.IsPaused || _currentMatch.IsFinished;
                    this.btnRemoveBlueGamJeom.IsEnabled = _currentMatch.IsRunning || _currentMatch.IsPaused;
                    this.btnAddBlueGamJeom.IsEnabled = _currentMatch.IsRunning || _currentMatch.IsPaused;
                    this.btnRemoveRedGamJeom.IsEnabled = _currentMatch.IsRunning || _currentMatch.IsPaused;
                    this.btnAddRedGamJeom.IsEnabled = _currentMatch.IsRunning || _currentMatch.IsPaused;
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Observer callback for serial frames, which may arrive on serial threads. The battery is
        /// stored for every frame without delay. The visual refresh is throttled in two ways: it is
        /// skipped when the last refresh was under 120 ms ago, and it is skipped when one is
        /// already queued. For example, frames at 0, 50 and 130 ms after a refresh give one new
        /// refresh, at the third frame. A null frame bypasses the time check and forces a refresh.
        /// </summary>
        public void Update(FrameRecept frameRecept)
        {
            try
            {
                // A negative battery value is treated as unknown and does not replace the last
                // known percentage.
                if (frameRecept != null && frameRecept.Battery >= 0)
                {
                    UpdateSensorBattery(frameRecept.Device, frameRecept.Battery);
                }

                DateTime now = DateTime.UtcNow;
                if (frameRecept != null && (now - _lastSensorUiUpdate).TotalMilliseconds < 120)
                {
                    return;
                }

                // Exchange returns the old value, so only the caller that changes the flag from 0
                // to 1 queues the refresh. Every other caller leaves at once.
                if (Interlocked.Exchange(ref _sensorUiUpdateScheduled, 1) == 1)
                {
                    return;
                }

                // Background priority lets input and rendering run before this refresh.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        ILabelsManager labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager;
                        if (SerialConnection.IsAnyConnected())
                        {
                            // Both branches first refresh the match-state buttons, then set the
                            // connection indicator.
                            this._currentMatch_PropertyChanged(null, null);
                            this.iconConnected.Fill = Brushes.LimeGreen;
                            this.lblNotConnected.Foreground = Brushes.LimeGreen;
                            this.lblNotConnected.Text = labels.Connected;
                        }
                        else
                        {
                            this._currentMatch_PropertyChanged(null, null);
                            this.iconConnected.Fill = Brushes.Red;
                            this.lblNotConnected.Foreground = Brushes.Red;
                            this.lblNotConnected.Text = labels.NotConnected;
                        }

                        UpdateSensorIndicators();
                        // The time stamp is taken when the refresh finishes on the UI thread, so
                        // the 120 ms window is counted from the last completed refresh.
                        _lastSensorUiUpdate = DateTime.UtcNow;
                    }
                    finally
                    {
                        // Clearing the flag in finally means an exception in the refresh cannot
                        // block all later refreshes.
                        Interlocked.Exchange(ref _sensorUiUpdateScheduled, 0);
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keyboard shortcuts for the operator. Each action is gated by the enabled state of its
        /// button, so shortcuts follow the same match-state rules as the mouse. The first chain is
        /// if/else, so at most one of its actions runs per key press. The old-version block after
        /// it is checked separately on the same key.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts the round only when Start Round is enabled and a configured match
            // exists. Otherwise it shows the same warning as the button.
            if (this.bttnStartRound.IsEnabled && e.Key == Key.Enter)
            {
                if (_currentMatch != null && _currentMatch.IsConfigured)
                {
                    this._matchService.Run();
                }
                else
                {
                    MessageBox.Show("Configure uma luta antes de iniciar.", "Aviso", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else if (this.bttnPause.IsEnabled && e.Key == Key.Space)
            {
                this._matchService.RunOrPause();
            }
            else if (this.bttnKyeShi.IsEnabled && e.Key == Key.NumPad1)
            {
                this._matchService.KyeShiTime();
            }
            else if (this.btnAddBlueGamJeom.IsEnabled && Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.B)
            {
                if (MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.RemoveBlueGamJeom,
                                    CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.Confirm,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question)
                       == MessageBoxResult.Yes)
                {
                    this._matchService.RemoveBlueGamJeom();
                }
            }
            else if (!GlobalRules.GetInstance().OldVersion && this.btnAddBlueGamJeom.IsEnabled && e.Key == Key.B)
            {
                this.AplicarGamJeomBlue();
            }
            else if (this.btnAddRedGamJeom.IsEnabled && Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.R)
            {
                if (MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.RemoveRedGamJeom,
                                    CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.Confirm,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question)
                            == MessageBoxResult.Yes)
                {
                    this._matchService.RemoveRedGamJeom();
                }
            }
            else if (!GlobalRules.GetInstance().OldVersion && this.btnAddRedGamJeom.IsEnabled && e.Key == Key.R)
            {
                this.AplicarGamJeomRed();
            }
            else if (this.btnAddBlueGamJeom.IsEnabled && e.Key == Key.Left)
            {
                this.AplicarGamJeomBlue();
            }
            else if (this.btnAddRedGamJeom.IsEnabled && e.Key == Key.Right)
            {
                this.AplicarGamJeomRed();
            }

            // Old-version keys run after the chain above. Digits 1 to 4, F1 to F4 and digits 5 to
            // 8 act as judges 1, 2 and 3. For each judge the order is blue punch, red punch, blue
            // body tech, red body tech. The letter and function keys act as direct operator
            // points.
            if (GlobalRules.GetInstance().OldVersion)
            {
                if (e.Key == Key.D1)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge1, HitEnum.Punch, AthleteWinnerEnum.Blue);
                }

                if (e.Key == Key.D2)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge1, HitEnum.Punch, AthleteWinnerEnum.Red);
                }

                if (e.Key == Key.D3)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge1, HitEnum.BodyTech, AthleteWinnerEnum.Blue);
                }

                if (e.Key == Key.D4)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge1, HitEnum.BodyTech, AthleteWinnerEnum.Red);
                }

                if (e.Key == Key.F1)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge2, HitEnum.Punch, AthleteWinnerEnum.Blue);
                }

                if (e.Key == Key.F2)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge2, HitEnum.Punch, AthleteWinnerEnum.Red);
                }

                if (e.Key == Key.F3)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge2, HitEnum.BodyTech, AthleteWinnerEnum.Blue);
                }

                if (e.Key == Key.F4)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge2, HitEnum.BodyTech, AthleteWinnerEnum.Red);
                }

                if (e.Key == Key.D5)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge3, HitEnum.Punch, AthleteWinnerEnum.Blue);
                }

                if (e.Key == Key.D6)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge3, HitEnum.Punch, AthleteWinnerEnum.Red);
                }

                if (e.Key == Key.D7)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge3, HitEnum.BodyTech, AthleteWinnerEnum.Blue);
                }

                if (e.Key == Key.D8)
                {
                    this.AcionarGolpeJuiz(DeviceEnum.Judge3, HitEnum.BodyTech, AthleteWinnerEnum.Red);
                }

                if (e.Key == Key.Q || e.Key == Key.F8)
                {
                    this.AcionarPontoOperador(AthleteWinnerEnum.Blue, HitEnum.Body);
                }
                else if (e.Key == Key.W)
                {
                    this.AcionarPontoOperador(AthleteWinnerEnum.Blue, HitEnum.Head);
                }

                if (e.Key == Key.E || e.Key == Key.F12)
                {
                    this.AcionarPontoOperador(AthleteWinnerEnum.Red, HitEnum.Body);
                }
                else if (e.Key == Key.R && Keyboard.Modifiers != ModifierKeys.Control)
                {
                    this.AcionarPontoOperador(AthleteWinnerEnum.Red, HitEnum.Head);
                }

                if (e.Key == Key.I)
                {
                    this.AcionarPontoOperador(AthleteWinnerEnum.Blue, HitEnum.Punch);
                }
                else if (e.Key == Key.O)
                {
                    this.AcionarPontoOperador(AthleteWinnerEnum.Red, HitEnum.Punch);
                }

                if (e.Key == Key.T)
                {
                    this.AcionarPontoOperador(AthleteWinnerEnum.Blue, HitEnum.Hit);
                }
                else if (e.Key == Key.Y)
                {
                    this.AcionarPontoOperador(AthleteWinnerEnum.Red, HitEnum.Hit);
                }
            }
        }

        /// <summary>
        /// Replaces the whole match after the manager dialog confirms a choice. The old service is
        /// disposed and the handler is removed from the old match, so the old match cannot refresh
        /// this window. The new match is set to ReadyToStart and gets a new service. Every view
        /// that shares the match gets the new object. The final Status notification refreshes the
        /// buttons for the new state.
        /// </summary>
        private void BttnMatchManager_Click(object sender, RoutedEventArgs e)
        {
            FrmMatchManager answer = new FrmMatchManager();
            if (answer.ShowDialog() == true && answer.CurrentMatch is not null)
            {
                this._matchService!.Dispose();
                _currentMatch!.PropertyChanged -= this._currentMatch_PropertyChanged;

                MatchFactory matchFactory = new MatchFactory(answer.CurrentMatch);
                _currentMatch = answer.CurrentMatch;
                _currentMatch.PropertyChanged += this._currentMatch_PropertyChanged;
                // The handler is already attached at this point, so this status change also
                // reaches _currentMatch_PropertyChanged.
                _currentMatch.MatchStatus = MatchStatusEnum.ReadyToStart;

                this._matchService = matchFactory.CreateMatch(false);
                this._formScore.SetCurrentMatch(answer.CurrentMatch);
                OvrService.Instancia.SetCurrentMatch(answer.CurrentMatch);
                if (this._secondScreen is not null)
                {
                    // The second screen receives both the match and the new service, so its
                    // actions go to the same service as this window.
                    this._secondScreen.SetCurrentMatch(answer.CurrentMatch, this._matchService);
                }

                _currentMatch.OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Toggles hardware test mode, using the visibility of the test panel on the main score
        /// view as the current state. The service flag, the test panels on both screens and the
        /// button caption are switched together.
        /// </summary>
        private void BttnHardwareTest_Click(object sender, RoutedEventArgs e)
        {
            if (this._formScore.panelHardwareTest.Visibility == Visibility.Visible)
            {
                _matchService!.HardwareTestOff();
                this._formScore.HideHardwareTest();
                this._secondScreen?._formScore?.HideHardwareTest();
                this.bttnHardwareTest.Content = "🔌 HARDWARE TEST";
            }
            else
            {
                _matchService!.HardwareTestOn();
                this._formScore.ShowHardwareTest();
                this._secondScreen?._formScore?.ShowHardwareTest();
                this.bttnHardwareTest.Content = "✖ CLOSE HARDWARE TEST";
            }
        }

        /// <summary>
        /// The settings dialog may change the language or the logo, so both are applied again after
        /// it closes.
        /// </summary>
        private void BttnConfiguration_Click(object sender, RoutedEventArgs e)
        {
            new FrmSettings().ShowDialog();
            SetLogo();
            ConfiguraLabels();
        }

        private void BttnPotencia_Click(object sender, RoutedEventArgs e)
        {
            FrmPotencia janelaPotencia = new FrmPotencia();
            janelaPotencia.ShowDialog();
        }

        private async void BttnBuscarAtualizacoes_Click(object sender, RoutedEventArgs e)
        {
            using var updateService = new UpdateService();
            await updateService.CheckAndPromptForUpdateAsync(silencioso: false);
        }

        private void SetLogo()
        {
        }

        private void BttnStartRound_Click(object sender, RoutedEventArgs e)
        {
            if (_currentMatch != null && _currentMatch.IsConfigured)
            {
                _matchService!.Run();
            }
            else
            {
                MessageBox.Show("Configure uma luta antes de iniciar.", "Aviso", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void BttnPause_Click(object sender, RoutedEventArgs e)
        {
            this._matchService!.RunOrPause();
        }

        private void BttnTimeout_Click(object sender, RoutedEventArgs e)
        {
            this._matchService!.Timeout();
        }

        private void BttnKyeShi_Click(object sender, RoutedEventArgs e)
        {
            _matchService!.KyeShiTime();
        }

        /// <summary>
        /// When the match has a FightId, the log is read from the database ordered by time.
        /// Otherwise the match's in-memory list is shown as it is.
        /// </summary>
        private void BttnMatchLog_Click(object sender, RoutedEventArgs e)
        {
            List<MatchLog>? matchLogs = _currentMatch!.MatchLogs;

            if (_currentMatch!.FightId.HasValue)
            {
                using BaseContext dataContext = new BaseContext();
                matchLogs = dataContext.MatchLogs
                    .Where(l => l.FightId == _currentMatch!.FightId!.Value)
                    .OrderBy(l => l.Time)
                    .ToList();
            }

            FrmMatchLog frmMatchLog = new FrmMatchLog(matchLogs);
            frmMatchLog.ShowDialog();
        }

        private void BttnScoreboard_Click(object sender, RoutedEventArgs e)
        {
            if (_currentMatch != null && _currentMatch.IsConfigured)
            {
                FrmScoreboard frmScore = new FrmScoreboard(_currentMatch!);
                frmScore.ShowDialog();
            }
            else
            {
                MessageBox.Show("Configure uma luta antes de abrir o scoreboard.", "Aviso", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// After confirmation, the winner chosen in FrmWinner is passed to the service. Cancelling
        /// either dialog changes nothing.
        /// </summary>
        private void BttnEndMatch_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Deseja encerrar a luta manualmente?", "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                FrmWinner frmWinner = new FrmWinner();
                frmWinner.Owner = this;
                if (frmWinner.ShowDialog() == true)
                {
                    this._matchService?.SetWinner(frmWinner.SelectedWinner);
                }
            }
        }

        private void BtnRemoveBlueGamJeom_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.RemoveBlueGamJeom,
                                CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.Confirm,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question)
                    == MessageBoxResult.Yes)
            {
                this._matchService!.RemoveBlueGamJeom();
            }
        }

        private void BtnAddBlueGamJeom_Click(object sender, RoutedEventArgs e)
        {
            this.AplicarGamJeomBlue();
        }

        private void BtnAddRedGamJeom_Click(object sender, RoutedEventArgs e)
        {
            this.AplicarGamJeomRed();
        }

        /// <summary>
        /// When the service reports EmUltimosSegundos, FrmGamJeomTardio asks for a point value and
        /// that value is passed on. A closed dialog or no selection adds nothing. Otherwise a
        /// yes/no confirmation calls the overload without a value.
        /// </summary>
        private void AplicarGamJeomBlue()
        {
            if (_matchService!.EmUltimosSegundos)
            {
                FrmGamJeomTardio janela = new FrmGamJeomTardio();
                if (janela.ShowDialog() == true && janela.PontosSelecionados.HasValue)
                {
                    this._matchService!.AddBlueGamJeom(janela.PontosSelecionados);
                }
            }
            else
            {
                if (MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.AddBlueGamJeom,
                                    CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.Confirm,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question)
                    == MessageBoxResult.Yes)
                {
                    this._matchService!.AddBlueGamJeom();
                }
            }
        }

        /// <summary>
        /// Red version of AplicarGamJeomBlue, with the same two paths and the same dialogs.
        /// </summary>
        private void AplicarGamJeomRed()
        {
            if (_matchService!.EmUltimosSegundos)
            {
                FrmGamJeomTardio janela = new FrmGamJeomTardio();
                if (janela.ShowDialog() == true && janela.PontosSelecionados.HasValue)
                {
                    this._matchService!.AddRedGamJeom(janela.PontosSelecionados);
                }
            }
            else
            {
                if (MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.AddRedGamJeom,
                                    CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.Confirm,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question)
                    == MessageBoxResult.Yes)
                {
                    this._matchService!.AddRedGamJeom();
                }
            }
        }

        private void BtnRemoveRedGamJeom_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.RemoveRedGamJeom,
                                CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.Confirm,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question)
                        == MessageBoxResult.Yes)
            {
                this._matchService!.RemoveRedGamJeom();
            }
        }

        /// <summary>
        /// Handler for the static RequestRoundWinner hook of the match service. Dispatcher.Invoke
        /// runs the modal dialog on the UI thread and blocks the calling thread until it closes.
        /// The result is null when the dialog is not confirmed with true.
        /// </summary>
        private AthleteWinnerEnum? RequestRoundWinner()
        {
            AthleteWinnerEnum? selectedWinner = null;
            this.Dispatcher.Invoke(() =>
            {
                FrmFinishRound frmFinishRound = new FrmFinishRound(true, _currentMatch);
                frmFinishRound.Owner = this;
                if (frmFinishRound.ShowDialog() == true)
                {
                    selectedWinner = frmFinishRound.Winner;
                }
            });
            return selectedWinner;
        }

        /// <summary>
        /// Opens or closes the second screen. The Closed handler clears the field and resets the
        /// button, so closing the window directly gives the same state as pressing this button
        /// again.
        /// </summary>
        private void BttnExternalScreen_Click(object sender, RoutedEventArgs e)
        {
            if (_secondScreen is null)
            {
                // Abrir Segunda Tela
                _secondScreen = new FrmSecondScreen(_currentMatch!, this._matchService!);
                _secondScreen.Show();
                _secondScreen.Closed += (s, args) =>
                {
                    // Limpa a referência ao fechar a janela
                    _secondScreen = null;
                    this.bttnExternalScreen.Style = (Style)FindResource("ExternalScreenButtonRed");
                    this.bttnExternalScreen.Content = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.ExternalScreenOff;
                };
                this.bttnExternalScreen.Style = (Style)FindResource("ExternalScreenButtonGreen");
                this.bttnExternalScreen.Content = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.ExternalScreenOn;
            }
            else
            {
                // Fechar Segunda Tela
                _secondScreen.Close();
                _secondScreen = null;
                this.bttnExternalScreen.Style = (Style)FindResource("ExternalScreenButtonRed");
                this.bttnExternalScreen.Content = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.ExternalScreenOff;
            }
        }

        /// <summary>
        /// Asks for confirmation unless Fechar or UpdateService.RequestClose is set. Declining
        /// cancels the close. Otherwise every serial connection is disconnected and the match
        /// service is disposed before the window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!FrmManager.Fechar && !UpdateService.RequestClose)
            {
                if (MessageBox.Show(CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.Exit,
                                    CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsManager.Confirm,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
            }

            foreach (var connection in SerialConnection.GetAllInstance())
            {
                connection.Disconnected();
            }

            this._matchService?.Dispose();
        }

        /// <summary>
        /// Marks Enter and Space as handled in the preview stage, so a focused button does not
        /// treat them as a click.
        /// </summary>
        private void Button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Loads the four sensor pictures and shows them in grey until UpdateSensorIndicators sees
        /// the sensors connected. Any error leaves the pictures that were not yet set empty, and
        /// startup goes on.
        /// </summary>
        private void LoadSensorImages()
        {
            try
            {
                this._blueBodyImage = LoadImage("Resources/Sensors/blue_body.png");
                this._redBodyImage = LoadImage("Resources/Sensors/red_body.png");
                this._blueHeadImage = LoadImage("Resources/Sensors/blue_head.png");
                this._redHeadImage = LoadImage("Resources/Sensors/red_head.png");

                this.picBlueBody.Source = ConvertToGrayscale(this._blueBodyImage);
                this.picRedBody.Source = ConvertToGrayscale(this._redBodyImage);
                this.picBlueHead.Source = ConvertToGrayscale(this._blueHeadImage);
                this.picRedHead.Source = ConvertToGrayscale(this._redHeadImage);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a picture from a path under the program's base folder, or returns null when the
        /// file does not exist. OnLoad reads the whole file at EndInit, and Freeze makes the bitmap
        /// read-only, so it can be shared across threads.
        /// </summary>
        private static BitmapSource? LoadImage(string relativePath)
        {
            string fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
            if (File.Exists(fullPath))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(fullPath, UriKind.Absolute);
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            return null;
        }

        /// <summary>
        /// Makes a grey copy of a bitmap. A null source gives null. The variable bytesPerPixel
        /// holds the row length in bytes, rounded up to whole bytes. For example, a 64-pixel-wide
        /// 32-bit image gives (64 × 32 + 7) / 8 = 256 bytes per row, and the buffer holds 256 ×
        /// height bytes. The loop steps 4 bytes at a time and writes the weighted sum of the first
        /// three bytes into all three, leaving the fourth unchanged. For example, the bytes 100,
        /// 150 and 200 give 29.9 + 88.05 + 22.8 = 140.75, which the byte cast cuts to 140. The copy
        /// keeps the source size, DPI, format and palette.
        /// </summary>
        private static BitmapSource? ConvertToGrayscale(BitmapSource? source)
        {
            if (source == null) return null;

            int bytesPerPixel = (source.PixelWidth * source.Format.BitsPerPixel + 7) / 8;
            byte[] pixels = new byte[bytesPerPixel * source.PixelHeight];
            source.CopyPixels(pixels, bytesPerPixel, 0);

            for (int i = 0; i < pixels.Length; i += 4)
            {
                byte gray = (byte)(pixels[i] * 0.299 + pixels[i + 1] * 0.587 + pixels[i + 2] * 0.114);
                pixels[i] = gray;
                pixels[i + 1] = gray;
                pixels[i + 2] = gray;
            }

            return BitmapSource.Create(source.PixelWidth, source.PixelHeight, source.DpiX, source.DpiY,
                source.Format, source.Palette, pixels, bytesPerPixel);
        }

        /// <summary>
        /// Stores the latest battery value for one of the four sensors. Any other device is
        /// ignored.
        /// </summary>
        private void UpdateSensorBattery(DeviceEnum device, int battery)
        {
            switch (device)
            {
                case DeviceEnum.BlueBody:
                    this._blueBodyBattery = battery;
                    break;
                case DeviceEnum.RedBody:
                    this._redBodyBattery = battery;
                    break;
                case DeviceEnum.BlueHead:
                    this._blueHeadBattery = battery;
                    break;
                case DeviceEnum.RedHead:
                    this._redHeadBattery = battery;
                    break;
            }
        }

        /// <summary>
        /// A sensor counts as connected when any of serial instances 0 to 4 reports it. A connected
        /// sensor shows its colour picture and last battery value. A disconnected one shows a new
        /// grey copy and "--". The stored battery value is kept for when it reconnects.
        /// </summary>
        private void UpdateSensorIndicators()
        {
            // Update main manager window sensor icons
            // Check if any instance has the sensor connected
            if (SerialConnection.GetInstance(0).BlueBodyIsConnected || SerialConnection.GetInstance(1).BlueBodyIsConnected ||
                SerialConnection.GetInstance(2).BlueBodyIsConnected || SerialConnection.GetInstance(3).BlueBodyIsConnected ||
                SerialConnection.GetInstance(4).BlueBodyIsConnected)
            {
                this.picBlueBody.Source = this._blueBodyImage;
                UpdateBatteryIndicator(this.lblBlueBodyBattery, this.iconBlueBodyBattery, _blueBodyBattery);
            }
            else
            {
                this.picBlueBody.Source = ConvertToGrayscale(this._blueBodyImage);
                UpdateBatteryIndicator(this.lblBlueBodyBattery, this.iconBlueBodyBattery, -1);
            }

            if (SerialConnection.GetInstance(0).RedBodyIsConnected || SerialConnection.GetInstance(1).RedBodyIsConnected ||
                SerialConnection.GetInstance(2).RedBodyIsConnected || SerialConnection.GetInstance(3).RedBodyIsConnected ||
                SerialConnection.GetInstance(4).RedBodyIsConnected)
            {
                this.picRedBody.Source = this._redBodyImage;
                UpdateBatteryIndicator(this.lblRedBodyBattery, this.iconRedBodyBattery, _redBodyBattery);
            }
            else
            {
                this.picRedBody.Source = ConvertToGrayscale(this._redBodyImage);
                UpdateBatteryIndicator(this.lblRedBodyBattery, this.iconRedBodyBattery, -1);
            }

            if (SerialConnection.GetInstance(0).BlueHeadIsConnected || SerialConnection.GetInstance(1).BlueHeadIsConnected ||
                SerialConnection.GetInstance(2).BlueHeadIsConnected || SerialConnection.GetInstance(3).BlueHeadIsConnected ||
                SerialConnection.GetInstance(4).BlueHeadIsConnected)
            {
                this.picBlueHead.Source = this._blueHeadImage;
                UpdateBatteryIndicator(this.lblBlueHeadBattery, this.iconBlueHeadBattery, _blueHeadBattery);
            }
            else
            {
                this.picBlueHead.Source = ConvertToGrayscale(this._blueHeadImage);
                UpdateBatteryIndicator(this.lblBlueHeadBattery, this.iconBlueHeadBattery, -1);
            }

            if (SerialConnection.GetInstance(0).RedHeadIsConnected || SerialConnection.GetInstance(1).RedHeadIsConnected ||
                SerialConnection.GetInstance(2).RedHeadIsConnected || SerialConnection.GetInstance(3).RedHeadIsConnected ||
                SerialConnection.GetInstance(4).RedHeadIsConnected)
            {
                this.picRedHead.Source = this._redHeadImage;
                UpdateBatteryIndicator(this.lblRedHeadBattery, this.iconRedHeadBattery, _redHeadBattery);
            }
            else
            {
                this.picRedHead.Source = ConvertToGrayscale(this._redHeadImage);
                UpdateBatteryIndicator(this.lblRedHeadBattery, this.iconRedHeadBattery, -1);
            }
        }

        /// <summary>
        /// Shows a battery percentage with a colour band. For example, 75 gives green, 35 gives
        /// orange, 10 gives red, and any negative value gives "--" in grey. The label and the icon
        /// always get the same colour. The boundaries fall on 50 and 20, so exactly 50 is green and
        /// exactly 20 is orange.
        /// </summary>
        private static void UpdateBatteryIndicator(TextBlock label, System.Windows.Shapes.Ellipse icon, int battery)
        {
            if (battery >= 0)
            {
                label.Text = $"{battery}%";

                // Color based on battery level
                if (battery >= 50)
                {
                    label.Foreground = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb((byte)0x4C, (byte)0xAF, (byte)0x50)); // Green
                    icon.Fill = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb((byte)0x4C, (byte)0xAF, (byte)0x50));
                }
                else if (battery >= 20)
                {
                    label.Foreground = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb((byte)0xFF, (byte)0x98, (byte)0x00)); // Orange
                    icon.Fill = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb((byte)0xFF, (byte)0x98, (byte)0x00));
                }
                else
                {
                    label.Foreground = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb((byte)0xF4, (byte)0x43, (byte)0x36)); // Red
                    icon.Fill = new System.Windows.Media.SolidColorBrush(
                        System.Windows.Media.Color.FromRgb((byte)0xF4, (byte)0x43, (byte)0x36));
                }
            }
            else
            {
                label.Text = "--";
                label.Foreground = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb((byte)0x50, (byte)0x50, (byte)0x50));
                icon.Fill = new System.Windows.Media.SolidColorBrush(
                    System.Windows.Media.Color.FromRgb((byte)0x50, (byte)0x50, (byte)0x50));
            }
        }
    }
}
