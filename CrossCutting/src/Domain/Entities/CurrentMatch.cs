/*
 * Holds the live state of one match: configuration, per-corner points, penalties, hits, judge
 * votes, clock, round and win tallies, and sensor readiness, and raises PropertyChanged for
 * bindings. The constructor seeds the clock from the configured round time and reads sensor state
 * once from the SerialConnection singleton. ZerarPontos resets only the scoring fields, and Clone
 * gives a snapshot whose lists can be changed without touching the original.
 */
using Domain.Enums;
using System.ComponentModel;

namespace Domain.Entities;

public class CurrentMatch : INotifyPropertyChanged, ICloneable
{
    public List<MatchLog> MatchLogs { get; set; }
    public MatchConfiguration MatchConfiguration { get; set; }
    public List<HitEnum> BlueHits { get; set; }
    public List<HitEnum> RedHits { get; set; }
    /// <summary>
    /// The judge vote lists have private setters; outside code can add or clear items but cannot
    /// swap the list, and only Clone replaces them, on its copy.
    /// </summary>
    public List<DeviceEnum> JudgeBluePunch { get; private set; }
    public List<DeviceEnum> JudgeRedPunch { get; private set; }
    public List<DeviceEnum> JudgeBlueHead { get; private set; }
    public List<DeviceEnum> JudgeRedHead { get; private set; }
    public List<DeviceEnum> JudgeBlueBody { get; private set; }
    public List<DeviceEnum> JudgeRedBody { get; private set; }
    public List<DeviceEnum> JudgeBlueKick { get; private set; }
    public List<DeviceEnum> JudgeRedKick { get; private set; }
    public bool IsConfigured { get; set; }
    public string? BlueName { get; set; }
    public string RedName { get; set; }
    public string? BlueSigla { get; set; }
    public string? RedSigla { get; set; }
    public byte[]? BlueLogoAcademia { get; set; }
    public byte[]? RedLogoAcademia { get; set; }
    public string? MatchNumber { get; set; }
    public int? FightId { get; set; }
    public int BluePoints { get; set; }
    public int RedPoints { get; set; }
    public int BlueGamJeom { get; set; }
    public int RedGamJeom { get; set; }
    /// <summary>Quantidade de Gam Jeom "atrasados" (segundos entre limite inicial e GamJeomLateSeconds) para o placar/VMix.</summary>
    public int BlueLateGamJeomCount { get; set; }
    public int RedLateGamJeomCount { get; set; }
    /// <summary>
    /// Each corner's total adds the opponent's Gam Jeom to its own points, e.g. BluePoints 5 and
    /// RedGamJeom 2 give TotalBluePoints 7.
    /// </summary>
    public int TotalBluePoints { get { return BluePoints + RedGamJeom; } }
    public int TotalRedPoints { get { return RedPoints + BlueGamJeom; } }
    public int BlueHit { get; set; }
    public int RedHit { get; set; }
    public int CurrentRound { get; set; }
    public DateTime CurrentTime { get; set; }
    public DateTime CurrentKyeShiTime { get; set; }
    public bool IsGoldenRound { get; set; }
    public MatchStatusEnum MatchStatus { get; set; }
    public bool IsReady { get; set; }
    public bool IsPaused => MatchStatus == MatchStatusEnum.Paused;
    public bool IsKyeShi => MatchStatus == MatchStatusEnum.KyeShiTime;
    public bool IsRunning => MatchStatus == MatchStatusEnum.Running;
    public bool IsNotInitialized => MatchStatus == MatchStatusEnum.NotInitialized;
    public bool IsRestTime => MatchStatus == MatchStatusEnum.RestTime;
    public bool IsFinished => MatchStatus == MatchStatusEnum.Finished;
    public bool IsReadyToStart => MatchStatus == MatchStatusEnum.ReadyToStart;

    /// <summary>
    /// Shows the Kye Shi time as whole seconds with at least two digits, e.g. 1 minute 5 seconds
    /// gives "65" and 7 seconds gives "07".
    /// </summary>
    public string CurrentKyeShiTimeString => $"{((CurrentKyeShiTime.Minute * 60) + CurrentKyeShiTime.Second):00}";

    /// <summary>
    /// Below 10 seconds of time of day the text switches to seconds and hundredths, e.g. 9.456 s
    /// gives "9:45"; otherwise it shows minutes and seconds, e.g. "1:05". This works because
    /// CurrentTime is built on DateTime's zero date, so its time of day is the clock value.
    /// </summary>
    public string CurrentRoundTimeString => CurrentTime.TimeOfDay < TimeSpan.FromSeconds(10) ? $"{CurrentTime.Second:0}:{CurrentTime.Millisecond / 10:00}" : $"{CurrentTime.Minute:0}:{CurrentTime.Second:00}";

    /// <summary>
    /// MaxLife is fixed at 100, and both corners' life points start at that value.
    /// </summary>
    public int MaxLife { get; private set; } = 100;
    public int BlueLifePoints { get; set; } = 100;
    public int RedLifePoints { get; set; } = 100;
    public AthleteWinnerEnum AthleteWinner { get; set; }
    public AthleteWinnerEnum AthleteWinning { get; set; }
    public List<int> BlueRoundsWinList { get; set; }
    /// <summary>
    /// Round wins come from list length, so each entry added to BlueRoundsWinList or
    /// RedRoundsWinList counts as one round won.
    /// </summary>
    public int BlueRoundsWin { get { return BlueRoundsWinList.Count; } }
    public List<int> RedRoundsWinList { get; set; }
    public int RedRoundsWin { get { return RedRoundsWinList.Count; } }
    public bool HardwareTest { get; set; }
    public bool BlueBodySensor { get; set; }
    public bool BlueHeadSensor { get; set; }
    public bool RedBodySensor { get; set; }
    public bool RedHeadSensor { get; set; }

    public CurrentMatch(MatchConfiguration matchConfiguration)
    {
        // A null configuration throws here, before any state is set.
        ArgumentNullException.ThrowIfNull(matchConfiguration);

        MatchConfiguration = matchConfiguration;

        MatchStatus = MatchStatusEnum.NotInitialized;
        CurrentRound = 1;
        BlueHits = new List<HitEnum>();
        RedHits = new List<HitEnum>();
        JudgeBluePunch = new List<DeviceEnum>();
        JudgeRedPunch = new List<DeviceEnum>();
        JudgeBlueHead = new List<DeviceEnum>();
        JudgeRedHead = new List<DeviceEnum>();
        JudgeBlueBody = new List<DeviceEnum>();
        JudgeRedBody = new List<DeviceEnum>();
        JudgeBlueKick = new List<DeviceEnum>();
        JudgeRedKick = new List<DeviceEnum>();
        BlueRoundsWinList = new List<int>();
        RedRoundsWinList = new List<int>();
        // The clock starts from DateTime's zero date plus the configured minutes and seconds, and
        // hours of RoundTime are ignored; e.g. a round time of 2:00 gives a time of day of
        // 00:02:00.
        DateTime time = new();
        time = time.AddMinutes(matchConfiguration.RoundTime.Minute);
        CurrentTime = time.AddSeconds(matchConfiguration.RoundTime.Second);
        MatchLogs = new List<MatchLog>();

        CrossCutting.Settings.SerialConnection serialConnection = CrossCutting.Settings.SerialConnection.GetInstance();
        // Sensor flags are set only when the serial link is connected; otherwise they stay false.
        // A disabled sensor type counts as ready, so a flag is false only when that type is
        // enabled and its sensor is not connected.
        if (serialConnection.IsConnected)
        {
            BlueBodySensor = !serialConnection.BodyEnabled || serialConnection.BlueBodyIsConnected;
            BlueHeadSensor = !serialConnection.HeadEnabled || serialConnection.BlueHeadIsConnected;
            RedBodySensor = !serialConnection.BodyEnabled || serialConnection.RedBodyIsConnected;
            RedHeadSensor = !serialConnection.HeadEnabled || serialConnection.RedHeadIsConnected;
        }
    }

    /// <summary>
    /// Clears points, Gam Jeom, late Gam Jeom counts, hit lists and the current leader. It leaves
    /// round, clock, life points, judge votes, round wins and logs as they are. The change is
    /// raised with the name "currentMatch", which names no actual property.
    /// </summary>
    public void ZerarPontos()
    {
        BluePoints = 0;
        RedPoints = 0;
        BlueGamJeom = 0;
        RedGamJeom = 0;
        BlueLateGamJeomCount = 0;
        RedLateGamJeomCount = 0;
        BlueHits.Clear();
        RedHits.Clear();
        AthleteWinning = AthleteWinnerEnum.None;
        OnPropertyChanged("currentMatch");
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// MemberwiseClone copies fields shallowly; the lists are then rebuilt, so adding or removing
    /// items on the copy leaves the original alone. MatchConfiguration, the logo arrays and the
    /// MatchLog objects stay shared, and handlers attached to PropertyChanged carry over to the
    /// copy.
    /// </summary>
    public object Clone()
    {
        var cloned = (CurrentMatch)MemberwiseClone();
        cloned.BlueHits = new List<HitEnum>(BlueHits);
        cloned.RedHits = new List<HitEnum>(RedHits);
        cloned.JudgeBluePunch = new List<DeviceEnum>(JudgeBluePunch);
        cloned.JudgeRedPunch = new List<DeviceEnum>(JudgeRedPunch);
        cloned.JudgeBlueHead = new List<DeviceEnum>(JudgeBlueHead);
        cloned.JudgeRedHead = new List<DeviceEnum>(JudgeRedHead);
        cloned.JudgeBlueBody = new List<DeviceEnum>(JudgeBlueBody);
        cloned.JudgeRedBody = new List<DeviceEnum>(JudgeRedBody);
        cloned.JudgeBlueKick = new List<DeviceEnum>(JudgeBlueKick);
        cloned.JudgeRedKick = new List<DeviceEnum>(JudgeRedKick);
        cloned.BlueRoundsWinList = new List<int>(BlueRoundsWinList);
        cloned.RedRoundsWinList = new List<int>(RedRoundsWinList);
        cloned.MatchLogs = new List<MatchLog>(MatchLogs);
        return cloned;
    }
}
