using Domain.Enums;

namespace Domain.Entities;

public class MatchLog
{
    public int Id { get; set; }

    public int FightId { get; set; }
    public Fight Fight { get; set; }

    public DateTime Time { get; set; }
    public int Round { get; set; }
    public DateTime RoundTime { get; set; }

    public DeviceEnum? Device { get; set; }          // the judge
    public HitEnum? Hit { get; set; }             // which button he pressed
    public LogHistoryEnum History { get; set; }   // what happened after the button was pressed
    public AthleteWinnerEnum? Athlete { get; set; } // which athlete pressed the button.  Null when the judge pressed the button, but the scoring machine denied the request

    public int TotalBluePoints { get; set; }
    public int TotalRedPoints { get; set; }
    public int PointsAdded { get; set; }

    // Computed properties for display
    public virtual string Scoreboard => $"RED   {TotalRedPoints} x {TotalBluePoints}   BLUE";
    public virtual int PointsAddedAbsolute => Math.Abs(PointsAdded);
    public virtual string PointsAddedWithSign
    {
        get
        {
            if (PointsAdded > 0) return $"+{PointsAdded}";
            if (PointsAdded < 0) return $"{PointsAdded}";
            return "";
        }
    }
    public virtual bool HasPointsChanged => PointsAdded != 0;
}
