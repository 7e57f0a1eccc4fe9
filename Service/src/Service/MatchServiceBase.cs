/*
 * Runs the clock and the scoring of a bout between a blue and a red athlete on the WPF dispatcher
 * thread. Frames from five observed serial connections arrive through Update. Judge-device frames
 * go to the DevicePress* methods, which collect votes in timed windows and award points once
 * enough judges agree. Sensor frames go straight to the point methods. Every scoring change
 * updates the shared CurrentMatch, raises property notifications by name, appends a MatchLog and
 * calls the subclass's VerifyEndRound. Timer_Tick counts down round, rest and kye-shi time, but
 * the round clock only moves after Run is called on a ready match, and Dispose detaches from the
 * connections and cancels pending delayed resets.
 */
using CrossCutting.Patterns.ObserverPattern;
using CrossCutting.Settings;
using Data;
using Domain.Entities;
using Domain.Enums;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Service
{
    /// <summary>
    /// Abstract base for the match services. Subclasses decide round and match outcomes through
    /// VerifyEndRound, WinnerRound, EndRound, DeclareBlueWin and DeclareRedWin, while this class
    /// owns the clock, the judge voting windows and the point bookkeeping.
    /// </summary>
    public abstract class MatchServiceBase : IObserver,IDisposable
    {
        /// <summary>
        /// Frames from these three devices are read as button codes in Update, where a Value of 0
        /// is a valid code. Frames from any other device are read as hit strength, and a Value of 0
        /// or less is dropped.
        /// </summary>
        private static readonly DeviceEnum[] JudgeDevices = { DeviceEnum.Judge1, DeviceEnum.Judge2, DeviceEnum.Judge3 };
        /// <summary>
        /// Property names passed to CurrentMatch.OnPropertyChanged; the same strings are also
        /// written inline elsewhere, so a rename on CurrentMatch must be matched in both places.
        /// </summary>
        private const string PROPERTY_CURRENT_ROUND_TIME_STRING = "CurrentRoundTimeString";
        private const string PROPERTY_STATUS = "Status";
        private const string PROPERTY_TOTAL_BLUE_POINTS = "TotalBluePoints";
        private const string PROPERTY_TOTAL_RED_POINTS = "TotalRedPoints";
        private const string PROPERTY_BLUE_ROUNDS_WIN = "BlueRoundsWin";
        private const string PROPERTY_RED_ROUNDS_WIN = "RedRoundsWin";
        private const string PROPERTY_JUDGE_BLUE_TECH = "JudgeBlueTech";
        private const string PROPERTY_JUDGE_RED_TECH = "JudgeRedTech";
        private const string PROPERTY_JUDGE_BLUE_PUNCH = "JudgeBluePunch";
        private const string PROPERTY_JUDGE_RED_PUNCH = "JudgeRedPunch";
        private const string PROPERTY_JUDGE_BLUE_BODY = "JudgeBlueBody";
        private const string PROPERTY_JUDGE_RED_BODY = "JudgeRedBody";
        private const string PROPERTY_JUDGE_BLUE_HEAD = "JudgeBlueHead";
        private const string PROPERTY_JUDGE_RED_HEAD = "JudgeRedHead";

        /// <summary>
        /// Runs every 50 ms once started and drives all three countdowns (round, rest, kye-shi). It
        /// is protected so subclasses can stop or start it around their own round handling.
        /// </summary>
        protected readonly DispatcherTimer _timer;
        protected CurrentMatch _currentMatch;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Wall-clock time of the previous tick. Every method that starts a countdown resets it to
        /// now, so the first tick subtracts about 50 ms and not the whole time the clock sat idle.
        /// </summary>
        private DateTime _lastTickTime;
        /// <summary>
        /// Remaining round time, rest time and kye-shi time. Each one is seeded from the matching
        /// DateTime's TimeOfDay and decremented in Timer_Tick.
        /// </summary>
        private TimeSpan _targetTime;
        private TimeSpan _targetKyeShiTime;
        private TimeSpan _targetRestTime;
        /// <summary>
        /// Upper bound for the round-end logic in Timer_Tick. It starts at the configured round
        /// count and grows by one when NextRound moves into a golden round past the last configured
        /// round.
        /// </summary>
        private int _effectiveRounds;
        /// <summary>
        /// Sensor debounce flags, one per side and target. While one is set, a repeat call to the
        /// matching Add*Point method is ignored; it clears delayTimePoint ms later.
        /// </summary>
        private bool _delayBlueBody = false;
        private bool _delayRedBody = false;
        private bool _delayBlueHead = false;
        private bool _delayRedHead = false;
        /// <summary>
        /// Judge voting-window flags for punches and for plain body/head votes. The *Point pair is
        /// shared by DevicePressBody and DevicePressHead for the same side, so a window opened by a
        /// body vote also decides how a head vote from the same side is handled.
        /// </summary>
        private bool _delayBluePunch = false;
        private bool _delayRedPunch = false;
        private bool _delayBluePoint = false;
        private bool _delayRedPoint = false;
        /// <summary>
        /// Cancelled only in Dispose. Every delayed continuation checks it before touching state,
        /// because ContinueWith runs even when the delay itself was cancelled.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        /// <summary>
        /// Length in ms of a judge voting window. It is also how long a sensor kick stays armed,
        /// waiting for a technique confirmation by judges.
        /// </summary>
        private readonly int delayTimeJoystick = 1500;
        /// <summary>
        /// Debounce in ms for repeated sensor point calls on the same side and target.
        /// </summary>
        private readonly int delayTimePoint = 50;
        /// <summary>
        /// Armed by a sensor head or body point for that side and cleared after delayTimeJoystick.
        /// DevicePressBodyTech reads them to decide whether judge technique votes turn into a head
        /// or a body technique point.
        /// </summary>
        private bool _blueHeadKick = false;
        private bool _blueBodyKick = false;
        private bool _redHeadKick = false;
        private bool _redBodyKick = false;
        /// <summary>
        /// Technique voting-window flags per side, set by the first technique vote and cleared when
        /// the window expires or when a technique point is awarded.
        /// </summary>
        private bool _delayBlueKick = false;
        private bool _delayRedKick = false;
        /// <summary>
        /// When true, AddBluePoint and AddRedPoint accept points even if the match is not running,
        /// so an operator can edit a stopped scoreboard.
        /// </summary>
        protected bool _isScoreboard = false;
        /// <summary>
        /// Static hooks shared by every instance; a null hook is skipped. PlayBoong fires in Run,
        /// PlayMboong when the round clock reaches zero, PlayDeduction on each GamJeom added, and
        /// PlayHitBody/PlayHitHead when a point is accepted.
        /// </summary>
        public static Action? PlayBoong { get; set; }
        public static Action? PlayDeduction { get; set; }
        public static Action? PlayHitBody { get; set; }
        public static Action? PlayHitHead { get; set; }
        public static Action? PlayMboong { get; set; }
        /// <summary>
        /// Invoked by SetWinner with the finished match after its status and log entry are updated.
        /// </summary>
        public static Action<CurrentMatch>? OnMatchFinished { get; set; }

        /// <summary>
        /// Callback invocado quando é necessário solicitar ao operador o vencedor do round.
        /// Deve retornar um <see cref="AthleteWinnerEnum"/> ou null se não houver resposta.
        /// </summary>
        public static Func<AthleteWinnerEnum?>? RequestRoundWinner { get; set; }

        /// <summary>
        /// Raised synchronously for each MatchLog built by AddMatchLog, after it is added to the
        /// match and before any background database write starts.
        /// </summary>
        public static event Action<MatchLog>? LogAdicionado;

        /// <summary>
        /// Retorna true se o round atual está nos últimos segundos configurados para dobrar a penalidade.
        /// </summary>
        public bool EmUltimosSegundos => IsLateRound();

        /// <summary>
        /// Reads the flag stored on the current match; HardwareTestOn and HardwareTestOff change it
        /// and raise the "HardwareTest" notification.
        /// </summary>
        public bool HardwareTest { get => _currentMatch.HardwareTest; }

        /// <summary>
        /// Marks the match ready so that Run can start it and builds a 50 ms timer without starting
        /// it. The timer only runs after Run, RestTime, KyeShiTime or a resume in RunOrPause.
        /// </summary>
        protected MatchServiceBase(CurrentMatch currentMatch,bool isScoreboard = false)
        {
            _currentMatch = currentMatch;
            // Prefers the application's dispatcher so that frames from serial threads are
            // marshalled to the UI thread. Without a running Application it falls back to the
            // dispatcher of the constructing thread.
            _dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            _timer = new() { Interval = TimeSpan.FromMilliseconds(50) };
            _timer.Tick += Timer_Tick;
            _currentMatch.IsReady = true;
            _currentMatch.OnPropertyChanged("currentMatch");
            // Snapshot taken once here; SetCurrentMatch does not refresh it.
            _effectiveRounds = _currentMatch.MatchConfiguration.Rounds;
            _isScoreboard = isScoreboard;
            // Subscribes to connections 0 to 4 so their frames reach Update; Dispose detaches from
            // the same five.
            SerialConnection.GetInstance(0).Attach(this);
            SerialConnection.GetInstance(1).Attach(this);
            SerialConnection.GetInstance(2).Attach(this);
            SerialConnection.GetInstance(3).Attach(this);
            SerialConnection.GetInstance(4).Attach(this);
        }
        /// <summary>
        /// Only connection 0 is consulted. A sensor counts as present when its kind is disabled on
        /// that connection or when it reports connected; with HeadEnabled false, for example, both
        /// head flags become true whatever is plugged in.
        /// </summary>
        public void CheckSensor()
        {
            var device = SerialConnection.GetInstance(0);
            _currentMatch.BlueBodySensor = !device.BodyEnabled || device.BlueBodyIsConnected;
            _currentMatch.BlueHeadSensor = !device.HeadEnabled ||device.BlueHeadIsConnected;
            _currentMatch.RedBodySensor = !device.BodyEnabled || device.RedBodyIsConnected;
            _currentMatch.RedHeadSensor = !device.HeadEnabled || device.RedHeadIsConnected;
        }
        /// <summary>
        /// Reads the four flags as last written by CheckSensor, so call CheckSensor first for a
        /// fresh answer.
        /// </summary>
        public bool IsAlldSensorsConnected()
        {
          return  _currentMatch.BlueBodySensor && _currentMatch.BlueHeadSensor  && _currentMatch.RedBodySensor && _currentMatch.RedHeadSensor;
        }
        /// <summary>
        /// Swaps only the reference. _effectiveRounds, the countdown targets, the delay flags and
        /// the pending delayed resets keep their current values.
        /// </summary>
        public void SetCurrentMatch(CurrentMatch currentMatch) => _currentMatch = currentMatch;

        /// <summary>
        /// Measures real elapsed time between ticks instead of assuming 50 ms, so a late tick still
        /// takes the right amount off the clock.
        /// </summary>
        private void Timer_Tick(object? sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            TimeSpan deltaTime = now - _lastTickTime;
            _lastTickTime = now;

            // Caps one tick's step at one second, so a stalled dispatcher or a clock jump costs
            // the countdown at most one second per tick. A 3 s stall, for example, subtracts only
            // 1 s.
            if (deltaTime.TotalMilliseconds > 1000)
                deltaTime = TimeSpan.FromMilliseconds(1000);

            // Only one countdown moves per tick: round time while running, otherwise rest time or
            // kye-shi time. In any other state the tick just records the time.
            if (_currentMatch.IsRunning)
            {
                _targetTime -= deltaTime;
                if (_targetTime.TotalMilliseconds <= 0)
                {
                    _targetTime = TimeSpan.Zero;
                    // CurrentTime holds the remaining duration as a DateTime counted from tick
                    // zero, so its TimeOfDay is the time left. Zero is published before the
                    // round-end handling so the display shows 0:00.
                    _currentMatch.CurrentTime = new DateTime(0).AddTicks(_targetTime.Ticks);
                    _currentMatch.OnPropertyChanged(PROPERTY_CURRENT_ROUND_TIME_STRING);
                    // Round-end handling only runs while the current round is within
                    // _effectiveRounds. Past that limit, each tick pins the clock at zero and does
                    // nothing else.
                    if (_currentMatch.CurrentRound <= _effectiveRounds)
                    {
                        PlayMboong?.Invoke();
                        // The subclass picks the round winner first. If that finishes the match,
                        // EndRound and the rest period are skipped, and if EndRound itself sets
                        // the status to Finished, the rest period is skipped too.
                        WinnerRound();
                        if (!_currentMatch.IsFinished)
                        {
                            EndRound();
                            if (_currentMatch.MatchStatus != MatchStatusEnum.Finished)
                                RestTime();
                        }
                    }
                }
                else
                {
                    _currentMatch.CurrentTime = new DateTime(0).AddTicks(_targetTime.Ticks);
                    _currentMatch.OnPropertyChanged(PROPERTY_CURRENT_ROUND_TIME_STRING);
                }
            }
            else
            {
                if (_currentMatch.IsRestTime)
                {
                    // When the rest countdown reaches zero, NextRound stops the timer and leaves
                    // the match ready for Run, so the next round does not start on its own.
                    _targetRestTime -= deltaTime;
                    if (_targetRestTime.TotalMilliseconds <= 0)
                    {
                        _targetRestTime = TimeSpan.Zero;
                        _currentMatch.CurrentTime = new DateTime(0).AddTicks(_targetRestTime.Ticks);
                        _currentMatch.OnPropertyChanged(PROPERTY_CURRENT_ROUND_TIME_STRING);
                        NextRound();
                    }
                    else
                    {
                        _currentMatch.CurrentTime = new DateTime(0).AddTicks(_targetRestTime.Ticks);
                        _currentMatch.OnPropertyChanged(PROPERTY_CURRENT_ROUND_TIME_STRING);
                    }
                }
                else if (_currentMatch.IsKyeShi)
                {
                    // Kye-shi keeps its own clock in CurrentKyeShiTime, so the round clock in
                    // CurrentTime stays untouched while it runs.
                    _targetKyeShiTime -= deltaTime;
                    if (_targetKyeShiTime.TotalMilliseconds <= 0)
                    {
                        _targetKyeShiTime = TimeSpan.Zero;
                        _currentMatch.CurrentKyeShiTime = new DateTime(0).AddTicks(_targetKyeShiTime.Ticks);
                        _currentMatch.OnPropertyChanged("CurrentKyeShiTimeString");
                        // When kye-shi expires the match goes to Paused and the timer stops; the
                        // round clock resumes only through RunOrPause.
                        _currentMatch.MatchStatus = MatchStatusEnum.Paused;
                        _timer.Stop();
                        _currentMatch.OnPropertyChanged(PROPERTY_STATUS);
                    }
                    else
                    {
                        _currentMatch.CurrentKyeShiTime = new DateTime(0).AddTicks(_targetKyeShiTime.Ticks);
                        _currentMatch.OnPropertyChanged("CurrentKyeShiTimeString");
                    }
                }
            }
        }
        /// <summary>
        /// Keeps only the minute and second fields of a configured DateTime and rebuilds them from
        /// tick zero, so TimeOfDay equals the duration. Hours and sub-second parts are dropped: a
        /// value of 1:02:30 becomes 2 min 30 s.
        /// </summary>
        private static DateTime GetTime(DateTime dateTime)
        {
            DateTime time = new(0);
            time = time.AddMinutes(dateTime.Minute);
            return time.AddSeconds(dateTime.Second);
        }
        public void Run()
        {
            // Acts only when IsReady, which the constructor and NextRound set. Clearing it makes a
            // second call a no-op until the next round is prepared.
            if (_currentMatch.IsReady)
            {
                PlayBoong?.Invoke();
                _currentMatch.IsReady = false;
                _currentMatch.MatchStatus = MatchStatusEnum.Running;
                // Starts from the displayed CurrentTime rather than the configured round time, so
                // a clock changed before start is honoured.
                _targetTime = _currentMatch.CurrentTime.TimeOfDay;
                // Reset just before starting the timer so the first tick's delta is about one
                // interval.
                _lastTickTime = DateTime.Now;
                _currentMatch.OnPropertyChanged(PROPERTY_STATUS);
                _timer.Start();
                AddMatchLog(LogHistoryEnum.RoundStarted);
            }
        }
        /// <summary>
        /// Sets the hardware-test flag on the match and notifies bindings; HardwareTestOff clears
        /// it the same way.
        /// </summary>
        public void HardwareTestOn()
        {
            _currentMatch.HardwareTest = true;
            _currentMatch.OnPropertyChanged("HardwareTest");
        }

        public void HardwareTestOff()
        {
            _currentMatch.HardwareTest = false;
            _currentMatch.OnPropertyChanged("HardwareTest");
        }
        /// <summary>
        /// Reuses CurrentTime for the rest countdown, so the round clock display shows rest time.
        /// When it reaches zero in Timer_Tick, or when Timeout is called during rest, NextRound
        /// follows.
        /// </summary>
        public void RestTime()
        {
            _currentMatch.CurrentTime = GetTime(_currentMatch.MatchConfiguration.RestTime);
            _targetRestTime = _currentMatch.CurrentTime.TimeOfDay;
            _lastTickTime = DateTime.Now;
            _currentMatch.MatchStatus = MatchStatusEnum.RestTime;
            _currentMatch.OnPropertyChanged(PROPERTY_CURRENT_ROUND_TIME_STRING);
            _currentMatch.OnPropertyChanged(PROPERTY_STATUS);
            _timer.Start();
            AddMatchLog(LogHistoryEnum.MatchRestTime);
        }
        public void KyeShiTime()
        {
            // Allowed only from Paused or during a running kye-shi. A second call during kye-shi
            // restarts the countdown from the full configured time.
            if (_currentMatch.IsPaused || _currentMatch.IsKyeShi)
            {
                _currentMatch.CurrentKyeShiTime = GetTime(_currentMatch.MatchConfiguration.KyeShiTime);
                _targetKyeShiTime = _currentMatch.CurrentKyeShiTime.TimeOfDay;
                _lastTickTime = DateTime.Now;
                _currentMatch.MatchStatus = MatchStatusEnum.KyeShiTime;
                _currentMatch.OnPropertyChanged(PROPERTY_STATUS);
                _currentMatch.OnPropertyChanged("CurrentKyeShiTimeString");
                _timer.Start();
                AddMatchLog(LogHistoryEnum.RoundKyeShiTime);
            }
        }
        /// <summary>
        /// While paused it asks the subclass for the round winner now. During rest it skips the
        /// rest of the rest period and goes straight to NextRound. In every other state it does
        /// nothing.
        /// </summary>
        public void Timeout()
        {
            if (_currentMatch.IsPaused)
                WinnerRound();
            else if (_currentMatch.IsRestTime)
                NextRound();
        }

        public void NextRound()
        {
            // On the last effective round of a golden-round match the limit is raised by one, so
            // Timer_Tick's round-end check still covers the added round. With 3 rounds, for
            // example, leaving round 3 makes the limit 4 and the current round 4.
            if (_currentMatch.CurrentRound == _effectiveRounds)
            {
                if (_currentMatch.IsGoldenRound)
                {
                    _effectiveRounds++;
                }
            }

            _currentMatch.ZerarPontos();
            // Judge votes are cleared so that votes from one round cannot count in the next. The
            // kick lists are announced under the "JudgeBlueTech" and "JudgeRedTech" names.
            _currentMatch.JudgeBlueHead.Clear();
            _currentMatch.JudgeBlueBody.Clear();
            _currentMatch.JudgeBluePunch.Clear();
            _currentMatch.JudgeBlueKick.Clear();
            _currentMatch.JudgeRedHead.Clear();
            _currentMatch.JudgeRedBody.Clear();
            _currentMatch.JudgeRedPunch.Clear();
            _currentMatch.JudgeRedKick.Clear();
            _currentMatch.OnPropertyChanged("JudgeBlueHead");
            _currentMatch.OnPropertyChanged("JudgeBlueBody");
            _currentMatch.OnPropertyChanged("JudgeBluePunch");
            _currentMatch.OnPropertyChanged("JudgeBlueTech");
            _currentMatch.OnPropertyChanged("JudgeRedHead");
            _currentMatch.OnPropertyChanged("JudgeRedBody");
            _currentMatch.OnPropertyChanged("JudgeRedPunch");
            _currentMatch.OnPropertyChanged("JudgeRedTech");
            // Ready again, so Run can start the next round. The timer stops so the fresh round
            // clock stays still until then.
            _currentMatch.IsReady = true;
            _currentMatch.CurrentRound += 1;
            _currentMatch.CurrentTime = GetTime(_currentMatch.MatchConfiguration.RoundTime);
            _targetTime = _currentMatch.CurrentTime.TimeOfDay;
            _currentMatch.MatchStatus = MatchStatusEnum.ReadyToStart;
            _timer.Stop();
            _currentMatch.OnPropertyChanged(PROPERTY_CURRENT_ROUND_TIME_STRING);
            _currentMatch.OnPropertyChanged("CurrentRound");
            _currentMatch.OnPropertyChanged(PROPERTY_STATUS);
        }
        public void RunOrPause()
        {
            // Ignored when not initialized, finished or in rest, although the status notification
            // below is still raised. A paused match resumes; any other state that passes this
            // check, kye-shi included, is paused.
            if (!_currentMatch.IsNotInitialized && !_currentMatch.IsFinished && !_currentMatch.IsRestTime)
            {
                if (_currentMatch.IsPaused)
                {
                    _currentMatch.MatchStatus = MatchStatusEnum.Running;
                    // Resumes from the displayed round clock, which is why a pause or a kye-shi
                    // loses no round time.
                    _targetTime = _currentMatch.CurrentTime.TimeOfDay;
                    _lastTickTime = DateTime.Now;
                    _timer.Start();
                    AddMatchLog(LogHistoryEnum.RoundRunning);   
                }
                else
                {
                    _currentMatch.MatchStatus = MatchStatusEnum.Paused;
                    _timer.Stop();
                    AddMatchLog(LogHistoryEnum.RoundPaused);
                }
            }
            _currentMatch.OnPropertyChanged(PROPERTY_STATUS);
        }
        /// <summary>
        /// Flow of a head point: a debounce against repeat calls, then the head kick is armed for
        /// judge technique confirmation, then any technique point the judges have already
        /// confirmed, then the head point itself, and finally the log and the end-of-round check.
        /// </summary>
        public void AddBlueHeadPoint(bool hardware = true)
        {
            // A call within delayTimePoint of the previous accepted one is dropped completely,
            // with no points and no log entry.
            if (_delayBlueHead) return;
             _delayBlueHead = true;
            // The continuation runs on the thread pool, so the flag reset is posted to the
            // dispatcher to keep every flag write on the UI thread. The cancellation checks stop
            // it after Dispose.
            Task.Delay(delayTimePoint, _cts.Token).ContinueWith(task =>
            {
                if (_cts.Token.IsCancellationRequested)
                    return;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_cts.Token.IsCancellationRequested)
                        return;

                    _delayBlueHead = false;
                }));

            });
            // Armed for delayTimeJoystick, so judge technique votes arriving within 1.5 s of this
            // hit can still add a head technique point through DevicePressBodyTech.
            _blueHeadKick = true;
            Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
            {
                if (_cts.Token.IsCancellationRequested)
                    return;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_cts.Token.IsCancellationRequested)
                        return;
                    _blueHeadKick = false;
                }));

            });
            // Judges voted technique before the sensor fired: once enough votes are held in the
            // open window, the technique point is awarded here on top of the head point, and the
            // votes and kick state are cleared so the same votes cannot count again.
            if (_currentMatch.JudgeBlueKick.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
            {
                _currentMatch.JudgeBlueKick.Clear();
                _blueHeadKick = false;
                _delayBlueKick = false;
                AddBlueHeadTechPoint(true);
            }

            // The result is false when the match is not running and this is not a scoreboard. In
            // that case no sound plays and no hit is recorded, but the log entry below is still
            // written.
            bool hasBodyPoint = AddBluePoint(GlobalRules.GetInstance().HeadPoints);
            if(hasBodyPoint)
                PlayHitHead?.Invoke();
            AddMatchLog(hardware ? LogHistoryEnum.Hardware : LogHistoryEnum.AddScoreboard, HitEnum.Head, winner: AthleteWinnerEnum.Blue);
            if (hasBodyPoint)
                _currentMatch.BlueHits.Add(HitEnum.Head);
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
        }
        /// <summary>
        /// Has no debounce or running check of its own; the running check comes from AddBluePoint.
        /// It is reached through judge consensus or called directly, and judge picks the log kind.
        /// </summary>
        public void AddBlueHeadTechPoint(bool judge = true)
        {
            bool hasBodyTechPoint = AddBluePoint(GlobalRules.GetInstance().HeadTechPoints);
            AddMatchLog(judge ? LogHistoryEnum.Joystick : LogHistoryEnum.AddScoreboard, HitEnum.HeadTech,winner: AthleteWinnerEnum.Blue);
            if (hasBodyTechPoint)
                _currentMatch.BlueHits.Add(HitEnum.HeadTech);
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
        }
        /// <summary>
        /// Same flow as the head point but for the body target. It is reached from a sensor
        /// strength above BodyLevel, from judge body consensus, or from a direct call.
        /// </summary>
        public void AddBlueBodyPoint( bool hardware = true)
        {
            if (_delayBlueBody) return;
            _delayBlueBody = true;
            Task.Delay(delayTimePoint, _cts.Token).ContinueWith(task =>
            {
                if (_cts.Token.IsCancellationRequested)
                    return;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    _delayBlueBody = false;
                }));

            });
            _blueBodyKick = true;
            Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
            {
                if (_cts.Token.IsCancellationRequested)
                    return;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    _blueBodyKick = false;
                }));

            });
            // Body counterpart of the technique check in the head point: technique votes already
            // held turn into a body technique point.
            if (_currentMatch.JudgeBlueKick.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
            {
                _currentMatch.JudgeBlueKick.Clear();
                _blueBodyKick = false;
                _delayBlueKick = false;
                AddBlueBodyTechPoint(true);
            }
            bool hasBodyPoint = AddBluePoint(GlobalRules.GetInstance().BodyPoints);
            if (hasBodyPoint)
                PlayHitBody?.Invoke();
            AddMatchLog(hardware ? LogHistoryEnum.Hardware : LogHistoryEnum.AddScoreboard, HitEnum.Body, winner: AthleteWinnerEnum.Blue);
            if (hasBodyPoint)
                _currentMatch.BlueHits.Add(HitEnum.Body);
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
        }
        /// <summary>
        /// Records a sensor hit too weak to score. It adds no points and, unlike AddBluePoint, has
        /// no scoreboard exception, so it only acts while running.
        /// </summary>
        public void AddBlueHit()
        {
            if (!_currentMatch.IsRunning) return;
            _currentMatch.BlueHits.Add(HitEnum.Hit);
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
            AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Hit, DeviceEnum.BlueBody, AthleteWinnerEnum.Blue);
            VerifyEndRound();
        }
        public void AddBlueBodyTechPoint(bool judge = true)
        {
            bool hasBodyTechPoint = AddBluePoint(GlobalRules.GetInstance().BodyTechPoints);
            AddMatchLog(judge ? LogHistoryEnum.Joystick : LogHistoryEnum.AddScoreboard, HitEnum.BodyTech, winner: AthleteWinnerEnum.Blue);
            if (hasBodyTechPoint)
                _currentMatch.BlueHits.Add(HitEnum.BodyTech);
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
        }
        /// <summary>
        /// Punch points play the body sound and are recorded as a Punch hit; judge picks the log
        /// kind.
        /// </summary>
        public void AddBluePunchPoint(bool judge = true)
        {
            bool hasBodyTechPoint = AddBluePoint(GlobalRules.GetInstance().PunchPoints);
            AddMatchLog(judge ? LogHistoryEnum.Joystick : LogHistoryEnum.AddScoreboard, HitEnum.Punch, winner: AthleteWinnerEnum.Blue);
            if (hasBodyTechPoint)
            {
                PlayHitBody?.Invoke();
                _currentMatch.BlueHits.Add(HitEnum.Punch);
            }
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
        }
        /// <summary>
        /// Removals have no running or debounce check, so an operator can correct the score in any
        /// state. The points are floored at zero, and VerifyEndRound runs once inside
        /// RemoveBluePoint and once more here.
        /// </summary>
        public void RemoveBlueHeadPoint()
        {
            _currentMatch.BlueHits.Remove(HitEnum.Head);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.Head,winner: AthleteWinnerEnum.Blue);
            RemoveBluePoint(GlobalRules.GetInstance().HeadPoints);
            VerifyEndRound();
        }
        public void RemoveBlueHeadTechPoint()
        {
            _currentMatch.BlueHits.Remove(HitEnum.HeadTech);
            RemoveBluePoint(GlobalRules.GetInstance().HeadTechPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.HeadTech, winner: AthleteWinnerEnum.Blue);
            VerifyEndRound();
        }
        public void RemoveBlueBodyPoint()
        {
            _currentMatch.BlueHits.Remove(HitEnum.Body);
            RemoveBluePoint(GlobalRules.GetInstance().BodyPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.Body, winner: AthleteWinnerEnum.Blue);
            VerifyEndRound();
        }
        public void RemoveBlueBodyTechPoint()
        {
            _currentMatch.BlueHits.Remove(HitEnum.BodyTech);
            RemoveBluePoint(GlobalRules.GetInstance().BodyTechPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.BodyTech, winner: AthleteWinnerEnum.Blue);
            VerifyEndRound();
        }
        public void RemoveBluePunchPoint()
        {
            _currentMatch.BlueHits.Remove(HitEnum.Punch);
            RemoveBluePoint(GlobalRules.GetInstance().PunchPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.Punch, winner: AthleteWinnerEnum.Blue);
            VerifyEndRound();
        }
        public void AddRedHeadPoint(bool hardware = true)
        {
            if (_delayRedHead) return;
            _delayRedHead = true;
            Task.Delay(delayTimePoint, _cts.Token).ContinueWith(task =>
            {
                if (_cts.Token.IsCancellationRequested)
                    return;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    _delayRedHead = false;
                }));

            });
            _redHeadKick = true;
            Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
            {
                if (_cts.Token.IsCancellationRequested)
                    return;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    _redHeadKick = false;
                }));

            });
            if (_currentMatch.JudgeRedKick.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
            {
                _currentMatch.JudgeRedKick.Clear();
                _redHeadKick = false;
                _delayRedKick = false;
                AddRedHeadTechPoint(true);
            }
            bool hasBodyPoint = AddRedPoint(GlobalRules.GetInstance().HeadPoints);
            if (hasBodyPoint)
                PlayHitHead?.Invoke();
            AddMatchLog(hardware ? LogHistoryEnum.Hardware : LogHistoryEnum.AddScoreboard, HitEnum.Head, winner: AthleteWinnerEnum.Red);
            if (hasBodyPoint)
                _currentMatch.RedHits.Add(HitEnum.Head);
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
        }
        public void AddRedHeadTechPoint(bool judge = true)
        {
            bool hasBodyTechPoint = AddRedPoint(GlobalRules.GetInstance().HeadTechPoints);
            AddMatchLog(judge ? LogHistoryEnum.Joystick : LogHistoryEnum.AddScoreboard, HitEnum.HeadTech, winner: AthleteWinnerEnum.Red);
            if (hasBodyTechPoint)
                _currentMatch.RedHits.Add(HitEnum.HeadTech);
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
        }
        public void AddRedBodyPoint( bool hardware = true)
        {
            if (_delayRedBody) return;
            _delayRedBody = true;
            Task.Delay(delayTimePoint, _cts.Token).ContinueWith(task =>
            {
                if (_cts.Token.IsCancellationRequested)
                    return;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    _delayRedBody = false;
                }));

            });
            _redBodyKick = true;
            Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
            {
                if (_cts.Token.IsCancellationRequested)
                    return;
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    _redBodyKick = false;
                }));

            });
            if (_currentMatch.JudgeRedKick.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
            {
                _currentMatch.JudgeRedKick.Clear();
                _redBodyKick = false;
                _delayRedKick = false;
                AddRedBodyTechPoint(true);
            }
            bool hasBodyPoint = AddRedPoint(GlobalRules.GetInstance().BodyPoints);
            if (hasBodyPoint)
                PlayHitBody?.Invoke();
            AddMatchLog(hardware ? LogHistoryEnum.Hardware : LogHistoryEnum.AddScoreboard, HitEnum.Body, winner: AthleteWinnerEnum.Red);
            if (hasBodyPoint)
                _currentMatch.RedHits.Add(HitEnum.Body);
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
        }
        public void AddRedHit()
        {
            if (!_currentMatch.IsRunning) return;
            _currentMatch.RedHits.Add(HitEnum.Hit);
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
            AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Hit, DeviceEnum.RedBody, AthleteWinnerEnum.Red);
            VerifyEndRound();
        }
        public void AddRedBodyTechPoint(bool judge = true)
        {
            bool hasBodyTechPoint = AddRedPoint(GlobalRules.GetInstance().BodyTechPoints);
            AddMatchLog(judge ? LogHistoryEnum.Joystick : LogHistoryEnum.AddScoreboard, HitEnum.BodyTech, winner: AthleteWinnerEnum.Red);
            if (hasBodyTechPoint)
                _currentMatch.RedHits.Add(HitEnum.BodyTech);
            VerifyEndRound();
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
        }

        public void AddRedPunchPoint(bool judge = true)
        {
            bool hasBodyTechPoint = AddRedPoint(GlobalRules.GetInstance().PunchPoints);
            AddMatchLog(judge ? LogHistoryEnum.Joystick : LogHistoryEnum.AddScoreboard, HitEnum.Punch, winner: AthleteWinnerEnum.Red);
            if (hasBodyTechPoint)
            {
                PlayHitBody?.Invoke();
                _currentMatch.RedHits.Add(HitEnum.Punch);
            }
            VerifyEndRound();
        }
        public void RemoveRedHeadPoint()
        {
            _currentMatch.RedHits.Remove(HitEnum.Head);
            RemoveRedPoint(GlobalRules.GetInstance().HeadPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.Head, winner: AthleteWinnerEnum.Red);
            VerifyEndRound();
        }
        public void RemoveRedHeadTechPoint()
        {
            _currentMatch.RedHits.Remove(HitEnum.HeadTech);
            RemoveRedPoint(GlobalRules.GetInstance().HeadTechPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.HeadTech, winner: AthleteWinnerEnum.Red);
            VerifyEndRound();
        }
        public void RemoveRedBodyPoint()
        {
            _currentMatch.RedHits.Remove(HitEnum.Body);
            RemoveRedPoint(GlobalRules.GetInstance().BodyPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.Body, winner: AthleteWinnerEnum.Red);
            VerifyEndRound();
        }
        public void RemoveRedBodyTechPoint()
        {
            _currentMatch.RedHits.Remove(HitEnum.BodyTech);
            RemoveRedPoint(GlobalRules.GetInstance().BodyTechPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.BodyTech, winner: AthleteWinnerEnum.Red);
            VerifyEndRound();
        }
        public void RemoveRedPunchPoint()
        {
            _currentMatch.RedHits.Remove(HitEnum.Punch);
            RemoveRedPoint(GlobalRules.GetInstance().PunchPoints);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.Punch, winner: AthleteWinnerEnum.Red);
            VerifyEndRound();
        }

        /// <summary>
        /// Points are accepted only while running, or at any time on a scoreboard instance. The
        /// caller uses the result to decide on sound and hit records.
        /// </summary>
        private bool AddBluePoint(int point)
        {
            if (!_currentMatch.IsRunning && !_isScoreboard) return false;
            _currentMatch.BluePoints += point;
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
            return true;
        }
        /// <summary>
        /// Floors at zero rather than going negative: with 2 points, removing 3 leaves 0.
        /// </summary>
        private void RemoveBluePoint(int point)
        {
            _currentMatch.BluePoints -= point;
            if (_currentMatch.BluePoints < 0) _currentMatch.BluePoints = 0;
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
            VerifyEndRound();
        }

        private bool AddRedPoint(int point)
        {
            if (!_currentMatch.IsRunning && !_isScoreboard) return false;
            _currentMatch.RedPoints += point;
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
            return true;
        }

        private void RemoveRedPoint(int point)
        {
            _currentMatch.RedPoints -= point;
            if (_currentMatch.RedPoints < 0) _currentMatch.RedPoints = 0;
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
            VerifyEndRound();
        }

        /// <summary>
        /// Verifica se o round atual está nos últimos segundos configurados.
        /// </summary>
        private bool IsLateRound()
        {
            // A value of 0 or less turns the rule off. With 10 late seconds, a clock at 0:08
            // counts as late (8 ≤ 10) and one at 0:15 does not. Only minutes and seconds count,
            // matching what GetTime keeps.
            int lateSecs = _currentMatch.MatchConfiguration.GamJeomLateSeconds;
            if (lateSecs <= 0) return false;
            return (_currentMatch.CurrentTime.Minute * 60 + _currentMatch.CurrentTime.Second) <= lateSecs;
        }

        /// <summary>
        /// A penalty against blue increments blue's count and puts any extra points on red's score.
        /// An explicit 2 always adds one extra point. An explicit 1 never adds any, even late. Null
        /// adds GamJeomLatePoints − 1 only in the late seconds. Values outside 1 to 2 throw before
        /// any state changes.
        /// </summary>
        public void AddBlueGamJeom(int? pontos = null)
        {
            // pontos: 1 = penalidade normal (1 ponto), 2 = penalidade dobrada (2 pontos)
            // Se null, aplica regra automática baseada no tempo
            if (pontos.HasValue && (pontos < 1 || pontos > 2)) throw new ArgumentOutOfRangeException(nameof(pontos), "Valor de penalidade deve ser 1 ou 2.");

            PlayDeduction?.Invoke();
            _currentMatch.BlueGamJeom++;

            // Maps 2 to 1 extra point, and 1 or null to 0.
            int extraPenalty = pontos.GetValueOrDefault(1) - 1; // 0 ou 1

            if (extraPenalty > 0)
            {
                // The late count records how many penalties carried an extra, so that
                // RemoveBlueGamJeom can take one back.
                _currentMatch.RedPoints += extraPenalty;
                _currentMatch.BlueLateGamJeomCount++;
            }
            else if (!pontos.HasValue && IsLateRound())
            {
                // Modo automático: verifica tempo e aplica penalidade extra se aplicável
                int extraLatePen = _currentMatch.MatchConfiguration.GamJeomLatePoints - 1;
                // With GamJeomLatePoints at 2, for example, a late automatic penalty gives red one
                // extra point; with 1 or less, no points are added.
                if (extraLatePen > 0)
                    _currentMatch.RedPoints += extraLatePen;
                // Counted even when no extra points were added, so the late count follows the rule
                // being applied rather than the points moved.
                _currentMatch.BlueLateGamJeomCount++;
            }

            _currentMatch.OnPropertyChanged(nameof(_currentMatch.BlueGamJeom));
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
            AddMatchLog(LogHistoryEnum.AddScoreboard, HitEnum.GamJeom, winner: AthleteWinnerEnum.Blue);
            VerifyEndRound();
        }
        /// <summary>
        /// Does nothing to the counts when blue has no penalties, but still notifies and logs.
        /// While any late penalty is counted, one removal also takes GamJeomLatePoints − 1 from
        /// red, floored at zero, whichever penalty the removal is meant for.
        /// </summary>
        public void RemoveBlueGamJeom()
        {
            if (_currentMatch.BlueGamJeom > 0)
            {
                _currentMatch.BlueGamJeom--;

                if (_currentMatch.BlueLateGamJeomCount > 0)
                {
                    int extraLatePen = _currentMatch.MatchConfiguration.GamJeomLatePoints - 1;
                    if (extraLatePen > 0)
                        _currentMatch.RedPoints = Math.Max(0, _currentMatch.RedPoints - extraLatePen);
                    _currentMatch.BlueLateGamJeomCount--;
                }
            }
            _currentMatch.OnPropertyChanged(nameof(_currentMatch.BlueGamJeom));
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_RED_POINTS);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.GamJeom, winner: AthleteWinnerEnum.Blue);
            VerifyEndRound();
        }
        /// <summary>
        /// Mirror of AddBlueGamJeom: the count goes on red and any extra points go to blue.
        /// </summary>
        public void AddRedGamJeom(int? pontos = null)
        {
            // pontos: 1 = penalidade normal (1 ponto), 2 = penalidade dobrada (2 pontos)
            // Se null, aplica regra automática baseada no tempo
            if (pontos.HasValue && (pontos < 1 || pontos > 2)) throw new ArgumentOutOfRangeException(nameof(pontos), "Valor de penalidade deve ser 1 ou 2.");

            PlayDeduction?.Invoke();
            _currentMatch.RedGamJeom++;

            int extraPenalty = pontos.GetValueOrDefault(1) - 1; // 0 ou 1

            if (extraPenalty > 0)
            {
                _currentMatch.BluePoints += extraPenalty;
                _currentMatch.RedLateGamJeomCount++;
            }
            else if (!pontos.HasValue && IsLateRound())
            {
                // Modo automático: verifica tempo e aplica penalidade extra se aplicável
                int extraLatePen = _currentMatch.MatchConfiguration.GamJeomLatePoints - 1;
                if (extraLatePen > 0)
                    _currentMatch.BluePoints += extraLatePen;
                _currentMatch.RedLateGamJeomCount++;
            }

            _currentMatch.OnPropertyChanged(nameof(_currentMatch.RedGamJeom));
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
            AddMatchLog(LogHistoryEnum.AddScoreboard, HitEnum.GamJeom, winner: AthleteWinnerEnum.Red);
            VerifyEndRound();
        }
        /// <summary>
        /// Mirror of RemoveBlueGamJeom, taking late extras back from blue's points with a floor of
        /// zero.
        /// </summary>
        public void RemoveRedGamJeom()
        {
            if (_currentMatch.RedGamJeom > 0)
            {
                _currentMatch.RedGamJeom--;

                if (_currentMatch.RedLateGamJeomCount > 0)
                {
                    int extraLatePen = _currentMatch.MatchConfiguration.GamJeomLatePoints - 1;
                    if (extraLatePen > 0)
                        _currentMatch.BluePoints = Math.Max(0, _currentMatch.BluePoints - extraLatePen);
                    _currentMatch.RedLateGamJeomCount--;
                }
            }
            _currentMatch.OnPropertyChanged(nameof(_currentMatch.RedGamJeom));
            _currentMatch.OnPropertyChanged(PROPERTY_TOTAL_BLUE_POINTS);
            AddMatchLog(LogHistoryEnum.RemoveScoreboard, HitEnum.GamJeom, winner: AthleteWinnerEnum.Red);
            VerifyEndRound();
        }
        /// <summary>
        /// Sets the winner and the Finished status, logs the end of the match and then notifies
        /// OnMatchFinished. The timer is not stopped here.
        /// </summary>
        public void SetWinner(AthleteWinnerEnum athleteWinner)
        {
            _currentMatch.AthleteWinner = athleteWinner;
            _currentMatch.MatchStatus = MatchStatusEnum.Finished;
            _currentMatch.OnPropertyChanged(PROPERTY_STATUS);
            _currentMatch.OnPropertyChanged("IsFinished");
            AddMatchLog(LogHistoryEnum.EndMatch);
            OnMatchFinished?.Invoke(_currentMatch);
        }
        /// <summary>
        /// Gives round 1 to blue and removes round 1 from red's list, so it can reassign a round
        /// already credited to red. Blue's list is not checked for an existing entry. With notify
        /// false the caller can batch several changes and raise the notifications itself.
        /// </summary>
        public void AddBlueRound1(bool notify = true)
        {
            _currentMatch.BlueRoundsWinList.Add(1);
            _currentMatch.RedRoundsWinList.Remove(1);
            if (notify)
            {
                _currentMatch.OnPropertyChanged(PROPERTY_BLUE_ROUNDS_WIN);
                _currentMatch.OnPropertyChanged(PROPERTY_RED_ROUNDS_WIN);
            }
        }
        /// <summary>
        /// Same as AddBlueRound1 for round 2.
        /// </summary>
        public void AddBlueRound2(bool notify = true)
        {
            _currentMatch.BlueRoundsWinList.Add(2);
            _currentMatch.RedRoundsWinList.Remove(2);
            if (notify)
            {
                _currentMatch.OnPropertyChanged(PROPERTY_BLUE_ROUNDS_WIN);
                _currentMatch.OnPropertyChanged(PROPERTY_RED_ROUNDS_WIN);
            }
        }

        /// <summary>
        /// Gives round 1 to red and removes it from blue's list.
        /// </summary>
        public void AddRedRound1(bool notify = true)
        {
            _currentMatch.RedRoundsWinList.Add(1);
            _currentMatch.BlueRoundsWinList.Remove(1);
            if (notify)
            {
                _currentMatch.OnPropertyChanged(PROPERTY_BLUE_ROUNDS_WIN);
                _currentMatch.OnPropertyChanged(PROPERTY_RED_ROUNDS_WIN);
            }
        }
        /// <summary>
        /// Gives round 2 to red and removes it from blue's list.
        /// </summary>
        public void AddRedRound2(bool notify = true)
        {
            _currentMatch.RedRoundsWinList.Add(2);
            _currentMatch.BlueRoundsWinList.Remove(2);
            if (notify)
            {
                _currentMatch.OnPropertyChanged(PROPERTY_BLUE_ROUNDS_WIN);
                _currentMatch.OnPropertyChanged(PROPERTY_RED_ROUNDS_WIN);
            }
        }

        /// <summary>
        /// Moves the round counter and drops every round win at or after it from both sides. With
        /// lists [1, 2, 3] and round 2, both keep only 1. The clock and _effectiveRounds are left
        /// as they are.
        /// </summary>
        public void SetCurrentRound(int round, bool notify = true)
        {
            _currentMatch.CurrentRound = round;
            _currentMatch.RedRoundsWinList.RemoveAll(x => x >= round);
            _currentMatch.BlueRoundsWinList.RemoveAll(x => x >= round);
            if (notify)
            {
                _currentMatch.OnPropertyChanged("CurrentRound");
                _currentMatch.OnPropertyChanged(PROPERTY_BLUE_ROUNDS_WIN);
                _currentMatch.OnPropertyChanged(PROPERTY_RED_ROUNDS_WIN);
            }
        }


        /// <summary>
        /// Solicita ao operador quem venceu o round via callback RequestRoundWinner (UI).
        /// </summary>
        /// <returns>O vencedor escolhido pelo operador, ou null se não houver resposta.</returns>
        protected AthleteWinnerEnum? SolicitarVencedorRound()
        {
            // Without a registered callback it returns null and changes nothing, not even the
            // clock.
            if (RequestRoundWinner == null)
                return null;
            // Stops the clock and pauses the match before the callback runs, so no round time
            // passes while the operator is being asked.
            _timer.Stop();
            _currentMatch.MatchStatus = MatchStatusEnum.Paused;
            _currentMatch.OnPropertyChanged(PROPERTY_STATUS);
            return RequestRoundWinner.Invoke();
        }
        /// <summary>
        /// Technique votes: the first vote opens a window of delayTimeJoystick. If the threshold is
        /// already met, which happens with a threshold of 1, the point goes to whichever kick is
        /// armed. Later votes from distinct devices are added, and once the threshold is reached a
        /// point goes to each armed kick and the window closes. Repeat votes from the same device
        /// are ignored. If no kick is armed, the votes stay until the window expires, and a sensor
        /// hit within it can still claim them in AddBlueHeadPoint or AddBlueBodyPoint.
        /// </summary>
        public void DevicePressBodyTech(DeviceEnum deviceEnum, AthleteWinnerEnum athleteWinnerEnum)
        {
            if (athleteWinnerEnum == AthleteWinnerEnum.Blue)
            {
                if (!_delayBlueKick)
                {
                    _delayBlueKick = true;
                    _currentMatch.JudgeBlueKick.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.BodyTech, deviceEnum, athleteWinnerEnum);

                    // Example with a threshold of 2: Judge1 opens the window, a head sensor hit
                    // arms the head kick, and Judge2's vote then reaches 2 in the branch below and
                    // awards the head technique point.
                    if (_currentMatch.JudgeBlueKick.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        if (_blueHeadKick)
                            AddBlueHeadTechPoint(true);
                        if (_blueBodyKick)
                            AddBlueBodyTechPoint(true);
                    }
                    // Closes the window and clears the votes 1.5 s after the first vote, whether
                    // or not any point was given.
                    Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
                    {
                        if (_cts.Token.IsCancellationRequested)
                            return;
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            _delayBlueKick = false;
                            _currentMatch.JudgeBlueKick.Clear();
                            _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_TECH);
                        }));

                    });
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_TECH);
                }
                else if (!_currentMatch.JudgeBlueKick.Contains(deviceEnum))
                {
                    _currentMatch.JudgeBlueKick.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.BodyTech, deviceEnum, athleteWinnerEnum);
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_TECH);

                    if (_currentMatch.JudgeBlueKick.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        if (_blueHeadKick)
                        {
                            // Points are given here only when the threshold is above 1. A
                            // threshold of 1 is met by the opening vote, which is handled above.
                            if (GlobalRules.GetInstance().JudgesCountToConfirm > 1)
                                AddBlueHeadTechPoint(true);
                            _blueHeadKick = false;
                            _delayBlueKick = false;
                            _currentMatch.JudgeBlueKick.Clear();
                        }
                        if (_blueBodyKick)
                        {
                            if (GlobalRules.GetInstance().JudgesCountToConfirm > 1)
                                AddBlueBodyTechPoint(true);
                            _blueBodyKick = false;
                            _delayBlueKick = false;
                            _currentMatch.JudgeBlueKick.Clear();
                        }
                    }

                    // Three votes can only remain when no kick was armed to consume them. Another
                    // notification then goes out a second later, without clearing anything.
                    if (_currentMatch.JudgeBlueKick.Count == 3)
                    {
                        Task.Delay(1000, _cts.Token).ContinueWith(task =>
                        {
                            if (_cts.Token.IsCancellationRequested)
                                return;
                            _dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_TECH);
                            }));
                        });
                    }
                }
            }
            else if (athleteWinnerEnum == AthleteWinnerEnum.Red)
            {
                // Red mirror of the blue technique voting: same window, threshold and armed-kick
                // rules, using the red flags and lists.
                if (!_delayRedKick)
                {
                    _delayRedKick = true;
                    _currentMatch.JudgeRedKick.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.BodyTech, deviceEnum, AthleteWinnerEnum.Red);

                    if (_currentMatch.JudgeRedKick.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        if (_redHeadKick)
                            AddRedHeadTechPoint(true);
                        if (_redBodyKick)
                            AddRedBodyTechPoint(true);
                    }

                    Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
                    {
                        if (_cts.Token.IsCancellationRequested)
                            return;
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            _delayRedKick = false;
                            _currentMatch.JudgeRedKick.Clear();
                            _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_TECH);
                        }));

                    });
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_TECH);
                }
                else if (!_currentMatch.JudgeRedKick.Contains(deviceEnum))
                {
                    _currentMatch.JudgeRedKick.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.BodyTech, deviceEnum, AthleteWinnerEnum.Red);
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_TECH);

                    if (_currentMatch.JudgeRedKick.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        if (_redHeadKick)
                        {
                            if (GlobalRules.GetInstance().JudgesCountToConfirm > 1)
                                AddRedHeadTechPoint(true);
                            _redHeadKick = false;
                            _delayRedKick = false;
                            _currentMatch.JudgeRedKick.Clear();
                        }
                        if (_redBodyKick)
                        {
                            if (GlobalRules.GetInstance().JudgesCountToConfirm > 1)
                                AddRedBodyTechPoint(true);
                            _redBodyKick = false;
                            _delayRedKick = false;
                            _currentMatch.JudgeRedKick.Clear();
                        }
                    }

                    if (_currentMatch.JudgeRedKick.Count == 3)
                    {
                        Task.Delay(1000, _cts.Token).ContinueWith(task =>
                        {
                            if (_cts.Token.IsCancellationRequested)
                                return;
                            _dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_TECH);
                            }));
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Punch votes follow the same window pattern as technique votes, but the point depends on
        /// no sensor. When the threshold is met, one punch point is awarded. Later votes in the
        /// same window are then ignored until the reset clears the list.
        /// </summary>
        public void DevicePressPunch(DeviceEnum deviceEnum, AthleteWinnerEnum athleteWinnerEnum)
        {
            if (athleteWinnerEnum == AthleteWinnerEnum.Blue)
            {
                if (!_delayBluePunch)
                {
                    _delayBluePunch = true;
                    _currentMatch.JudgeBluePunch.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Punch, deviceEnum, athleteWinnerEnum);

                    if (_currentMatch.JudgeBluePunch.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        AddBluePunchPoint(true);
                    }
                    Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
                    {
                        if (_cts.Token.IsCancellationRequested)
                            return;
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            _delayBluePunch = false;
                            _currentMatch.JudgeBluePunch.Clear();
                            _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_PUNCH);
                        }));

                    });
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_PUNCH);
                }
                else if (_currentMatch.JudgeBluePunch.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                {
                    return;
                }
                else if (!_currentMatch.JudgeBluePunch.Contains(deviceEnum))
                {
                    _currentMatch.JudgeBluePunch.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Punch, deviceEnum, athleteWinnerEnum);
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_PUNCH);

                    if (_currentMatch.JudgeBluePunch.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        if (GlobalRules.GetInstance().JudgesCountToConfirm > 1)
                            AddBluePunchPoint(true);
                    }
                    else if (_currentMatch.JudgeBluePunch.Count == 3)
                    {
                        _delayBluePunch = false;
                        _currentMatch.JudgeBluePunch.Clear();
                        Task.Delay(1000, _cts.Token).ContinueWith(task =>
                        {
                            if (_cts.Token.IsCancellationRequested)
                                return;
                            _dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_PUNCH);
                            }));
                        });
                    }
                }
            }
            else if (athleteWinnerEnum == AthleteWinnerEnum.Red)
            {
                // Red mirror of the blue punch voting.
                if (!_delayRedPunch)
                {
                    _delayRedPunch = true;
                    _currentMatch.JudgeRedPunch.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Punch, deviceEnum, athleteWinnerEnum);

                    if (_currentMatch.JudgeRedPunch.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        AddRedPunchPoint(true);
                    }
                    Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
                    {
                        if (_cts.Token.IsCancellationRequested)
                            return;
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            _delayRedPunch = false;
                            _currentMatch.JudgeRedPunch.Clear();
                            _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_PUNCH);
                        }));

                    });
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_PUNCH);
                }
                else if (_currentMatch.JudgeRedPunch.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                {
                    return;
                }
                else if (!_currentMatch.JudgeRedPunch.Contains(deviceEnum))
                {
                    _currentMatch.JudgeRedPunch.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Punch, deviceEnum, athleteWinnerEnum);
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_PUNCH);

                    if (_currentMatch.JudgeRedPunch.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        if (GlobalRules.GetInstance().JudgesCountToConfirm > 1)
                            AddRedPunchPoint(true);
                    }
                    else if (_currentMatch.JudgeRedPunch.Count == 3)
                    {
                        _delayRedPunch = false;
                        _currentMatch.JudgeRedPunch.Clear();
                        Task.Delay(1000, _cts.Token).ContinueWith(task =>
                        {
                            if (_cts.Token.IsCancellationRequested)
                                return;
                            _dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_PUNCH);
                            }));
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Plain body votes, used only when no connection has body sensors enabled. The opening
        /// vote awards at once only with a threshold of 1. A later vote awards only when the count
        /// equals the threshold exactly, then closes the window early. The reset scheduled by the
        /// opening vote still runs at its 1.5 s mark and clears the body votes held at that time.
        /// </summary>
        public void DevicePressBody(DeviceEnum deviceEnum, AthleteWinnerEnum athleteWinnerEnum)
        {
            if (athleteWinnerEnum == AthleteWinnerEnum.Blue)
            {
                if (!_delayBluePoint)
                {
                    _delayBluePoint = true;
                    _currentMatch.JudgeBlueBody.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Body, deviceEnum, athleteWinnerEnum);
                    if (_currentMatch.JudgeBlueBody.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                        AddBlueBodyPoint(true);
                    Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
                    {
                        if (_cts.Token.IsCancellationRequested)
                            return;
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            _delayBluePoint = false;
                            _currentMatch.JudgeBlueBody.Clear();
                            _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_BODY);
                        }));

                    });
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_BODY);
                }
                else if (!_currentMatch.JudgeBlueBody.Contains(deviceEnum))
                {
                    _currentMatch.JudgeBlueBody.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Body, deviceEnum, athleteWinnerEnum);
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_BODY);
                    // An exact match rather than at least: with a threshold of 1, the opening vote
                    // has already scored, and a second judge in the same window makes 2, which
                    // does not score again.
                    if (_currentMatch.JudgeBlueBody.Count == GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        AddBlueBodyPoint(true);
                        _delayBluePoint = false;
                        _currentMatch.JudgeBlueBody.Clear();
                        Task.Delay(1000, _cts.Token).ContinueWith(task =>
                        {
                            if (_cts.Token.IsCancellationRequested)
                                return;
                            _dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_BODY);
                            }));
                        });
                    }
                }
            }
            else if (athleteWinnerEnum == AthleteWinnerEnum.Red)
            {
                // Red mirror of the blue body voting.
                if (!_delayRedPoint)
                {
                    _delayRedPoint = true;
                    _currentMatch.JudgeRedBody.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Body, deviceEnum, athleteWinnerEnum);
                    if (_currentMatch.JudgeRedBody.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                        AddRedBodyPoint(true);
                    Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
                    {
                        if (_cts.Token.IsCancellationRequested)
                            return;
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            _delayRedPoint = false;
                            _currentMatch.JudgeRedBody.Clear();
                            _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_BODY);
                        }));

                    });
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_BODY);
                }
                else if (!_currentMatch.JudgeRedBody.Contains(deviceEnum))
                {
                    _currentMatch.JudgeRedBody.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Body, deviceEnum, athleteWinnerEnum);
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_BODY);
                    if (_currentMatch.JudgeRedBody.Count == GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        AddRedBodyPoint(true);
                        _delayRedPoint = false;
                        _currentMatch.JudgeRedBody.Clear();
                        Task.Delay(1000, _cts.Token).ContinueWith(task =>
                        {
                            if (_cts.Token.IsCancellationRequested)
                                return;
                            _dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_BODY);
                            }));
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Plain head votes, used only when no connection has head sensors enabled, with the same
        /// rules as DevicePressBody. The window flag is the same one body votes use, so a vote for
        /// either target can open a window that the other target's votes then fall into.
        /// </summary>
        public void DevicePressHead(DeviceEnum deviceEnum, AthleteWinnerEnum athleteWinnerEnum)
        {
            if (athleteWinnerEnum == AthleteWinnerEnum.Blue)
            {
                if (!_delayBluePoint)
                {
                    _delayBluePoint = true;
                    _currentMatch.JudgeBlueHead.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Head, deviceEnum, athleteWinnerEnum);
                    if (_currentMatch.JudgeBlueHead.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                        AddBlueHeadPoint(true);
                    Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
                    {
                        if (_cts.Token.IsCancellationRequested)
                            return;
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            _delayBluePoint = false;
                            _currentMatch.JudgeBlueHead.Clear();
                            _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_HEAD);
                        }));

                    });
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_HEAD);
                }
                else if (!_currentMatch.JudgeBlueHead.Contains(deviceEnum))
                {
                    _currentMatch.JudgeBlueHead.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Head, deviceEnum, athleteWinnerEnum);
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_HEAD);
                    if (_currentMatch.JudgeBlueHead.Count == GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        AddBlueHeadPoint(true);
                        _delayBluePoint = false;
                        _currentMatch.JudgeBlueHead.Clear();
                        Task.Delay(1000, _cts.Token).ContinueWith(task =>
                        {
                            if (_cts.Token.IsCancellationRequested)
                                return;
                            _dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_BLUE_HEAD);
                            }));
                        });
                    }
                }
            }
            else if (athleteWinnerEnum == AthleteWinnerEnum.Red)
            {
                // Red mirror of the blue head voting.
                if (!_delayRedPoint)
                {
                    _delayRedPoint = true;
                    _currentMatch.JudgeRedHead.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Head, deviceEnum, athleteWinnerEnum);
                    if (_currentMatch.JudgeRedHead.Count >= GlobalRules.GetInstance().JudgesCountToConfirm)
                        AddRedHeadPoint(true);
                    Task.Delay(delayTimeJoystick, _cts.Token).ContinueWith(task =>
                    {
                        if (_cts.Token.IsCancellationRequested)
                            return;
                        _dispatcher.BeginInvoke(new Action(() =>
                        {
                            _delayRedPoint = false;
                            _currentMatch.JudgeRedHead.Clear();
                            _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_HEAD);
                        }));

                    });
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_HEAD);
                }
                else if (!_currentMatch.JudgeRedHead.Contains(deviceEnum))
                {
                    _currentMatch.JudgeRedHead.Add(deviceEnum);
                    AddMatchLog(LogHistoryEnum.Joystick, HitEnum.Head, deviceEnum, athleteWinnerEnum);
                    _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_HEAD);
                    if (_currentMatch.JudgeRedHead.Count == GlobalRules.GetInstance().JudgesCountToConfirm)
                    {
                        AddRedHeadPoint(true);
                        _delayRedPoint = false;
                        _currentMatch.JudgeRedHead.Clear();
                        Task.Delay(1000, _cts.Token).ContinueWith(task =>
                        {
                            if (_cts.Token.IsCancellationRequested)
                                return;
                            _dispatcher.BeginInvoke(new Action(() =>
                            {
                                _currentMatch.OnPropertyChanged(PROPERTY_JUDGE_RED_HEAD);
                            }));
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Observer callback from the serial connections, which may run off the UI thread. Cheap
        /// checks run first, then the work is posted to the dispatcher at Send priority. IsRunning
        /// is checked again there, because the state can change before the posted action runs.
        /// </summary>
        public void Update(FrameRecept? frameRecept)
        {
            if (frameRecept == null) { return; }
            if (!_currentMatch.IsRunning) return;
            bool isJudgeDevice = JudgeDevices.Contains(frameRecept.Device);
            // For sensor devices, a non-positive strength means no hit and is dropped here, before
            // any dispatcher work.
            if (!isJudgeDevice && frameRecept.Value <= 0) return; // Se for dispositivo comum, ignora valor 0
            _dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                if (!_currentMatch.IsRunning) { return; }

                if (isJudgeDevice)
                {
                    // Judge button codes: 0 is blue punch and 3 is red punch. 1 and 2 are blue and
                    // red body votes: plain votes when every connection has body sensors disabled,
                    // otherwise technique votes. 4 and 5 are blue and red head votes, used only
                    // when every connection has head sensors disabled. Any other code is ignored.
                    switch (frameRecept.Value)
                    {
                        case 0:
                            DevicePressPunch(frameRecept.Device, AthleteWinnerEnum.Blue); break;
                        case 1:
                            // With a body sensor enabled on any connection, the sensor scores the
                            // body itself, so the judge's body button only confirms technique.
                            if (SerialConnection.GetAllInstance().All(x => !x.BodyEnabled))
                            {
                                DevicePressBody(frameRecept.Device, AthleteWinnerEnum.Blue);
                            }
                            else
                            {
                                DevicePressBodyTech(frameRecept.Device, AthleteWinnerEnum.Blue);
                            }
                            break;
                        case 2:
                            if (SerialConnection.GetAllInstance().All(x => !x.BodyEnabled))
                            {
                                DevicePressBody(frameRecept.Device, AthleteWinnerEnum.Red);
                            }
                            else
                            {
                                DevicePressBodyTech(frameRecept.Device, AthleteWinnerEnum.Red);
                            }
                            break;
                        case 3:
                            DevicePressPunch(frameRecept.Device, AthleteWinnerEnum.Red); break;
                        case 4:
                            // With a head sensor enabled on any connection, the judge head button
                            // has no effect.
                            if (SerialConnection.GetAllInstance().All(x => !x.HeadEnabled))
                            {
                                DevicePressHead(frameRecept.Device, AthleteWinnerEnum.Blue); break;
                            }
                            break;
                        case 5:
                            if (SerialConnection.GetAllInstance().All(x => !x.HeadEnabled))
                            {
                                DevicePressHead(frameRecept.Device, AthleteWinnerEnum.Red); break;
                            }
                            break;
                    }
                    return;
                }


                if (frameRecept.Value > 0)
                {
                    switch (frameRecept.Device)
                    {
                        case DeviceEnum.BlueBody:
                            // The strength is kept for display first. Only a strength strictly
                            // above BodyLevel scores: with a level of 20, a strength of 25 adds a
                            // body point, and a strength of 20 is only recorded as a hit.
                            _currentMatch.BlueHit = frameRecept.Value;
                            _currentMatch.OnPropertyChanged("BlueHit");
                            if (frameRecept.Value > _currentMatch.MatchConfiguration.BodyLevel)
                            {
                                AddBlueBodyPoint(true);
                            }
                            else
                            {
                                AddBlueHit();
                            }
                            break;
                        case DeviceEnum.RedBody:
                            _currentMatch.RedHit = frameRecept.Value;
                            _currentMatch.OnPropertyChanged("RedHit");
                            if (frameRecept.Value > _currentMatch.MatchConfiguration.BodyLevel)
                            {
                                AddRedBodyPoint(true);
                            }
                            else
                            {
                                AddRedHit();
                            }
                            break;
                        case DeviceEnum.BlueHead:
                            // Head strengths at or below HeadLevel are shown but neither score nor
                            // get recorded as a hit.
                            _currentMatch.BlueHit = frameRecept.Value;
                            _currentMatch.OnPropertyChanged("BlueHit");
                            if (frameRecept.Value > _currentMatch.MatchConfiguration.HeadLevel)
                            {
                                AddBlueHeadPoint(true);
                            }
                            break;
                        case DeviceEnum.RedHead:
                            _currentMatch.RedHit = frameRecept.Value;
                            _currentMatch.OnPropertyChanged("RedHit");
                            if (frameRecept.Value > _currentMatch.MatchConfiguration.HeadLevel)
                            {
                                AddRedHeadPoint(true);
                            }
                            break;
                    }
                }
            }));
        }

        /// <summary>
        /// Snapshots round, round clock and both totals at the moment of the call, with PointsAdded
        /// always 0. RoundTime is the round clock even during kye-shi. The entry is added to the
        /// match's list and announced through LogAdicionado.
        /// </summary>
        protected void AddMatchLog(LogHistoryEnum logHistory, HitEnum? hit = null, DeviceEnum? device = null, AthleteWinnerEnum? winner = null)
        {
            MatchLog matchLog = new()
            {
                Device = device,
                Hit = hit,
                Time = DateTime.Now,
                Round = _currentMatch.CurrentRound,
                RoundTime = _currentMatch.CurrentTime,
                History = logHistory,
                Athlete = winner,
                TotalBluePoints = _currentMatch.TotalBluePoints,
                TotalRedPoints = _currentMatch.TotalRedPoints,
                PointsAdded = 0
            };
            _currentMatch.MatchLogs.Add(matchLog);
            LogAdicionado?.Invoke(matchLog);
            // Only matches with a FightId are written to the database, and the id is set on the
            // entry before the write is queued.
            if (_currentMatch.FightId.HasValue)
            {
                matchLog.FightId = _currentMatch.FightId.Value;
                // A fire-and-forget write with its own context per entry. Writes can finish out of
                // order, and any exception is swallowed, so a database failure never interrupts
                // scoring.
                Task.Run(async () =>
                {
                    try
                    {
                        using BaseContext db = new();
                        db.MatchLogs.Add(matchLog);
                        await db.SaveChangesAsync();
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Stops and unhooks the timer, cancels the token so queued continuations exit without
        /// touching state, and detaches from the same five connections the constructor attached to.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Stop();
                _timer.Tick -= Timer_Tick;
                _cts.Cancel();   // cancela todas as tasks pendentes
                SerialConnection.GetInstance(0).Detach(this);
                SerialConnection.GetInstance(1).Detach(this);
                SerialConnection.GetInstance(2).Detach(this);
                SerialConnection.GetInstance(3).Detach(this);
                SerialConnection.GetInstance(4).Detach(this);
            }
        }
        /// <summary>
        /// Called after every score, hit, penalty or removal; the subclass decides from the new
        /// totals whether the round or the match ends.
        /// </summary>
        public abstract void VerifyEndRound();
        public abstract void DeclareBlueWin();
        public abstract void DeclareRedWin();
        /// <summary>
        /// Called when the round clock reaches zero within the effective rounds, and from Timeout
        /// while paused.
        /// </summary>
        protected abstract void WinnerRound();
        /// <summary>
        /// Called after WinnerRound when the match is not finished; unless it sets the status to
        /// Finished, the rest period follows in Timer_Tick.
        /// </summary>
        protected abstract void EndRound();

        /// <summary>
        /// Standard dispose entry: the managed cleanup runs, and finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
           Dispose(true);
           GC.SuppressFinalize(this);
        }
    }
}
