using Domain.Enums;

namespace Domain.Entities;

public class MatchConfiguration
{
    public int Id { get; set; }
    public int DifferentialScore { get; set; }
    public int MaxGamJeom { get; set; }
    public int Rounds { get; set; }
    public DateTime RoundTime { get; set; }
    public DateTime KyeShiTime { get; set; }
    public DateTime RestTime { get; set; }
    public DateTime GoldenRoundTime { get; set; }
    public int GamJeomLateSeconds { get; set; } = 10;
    /// <summary>Pontos de Gam Jeom ao finalizar entre o limite inicial e GamJeomLateSeconds (penalidade ligeiramente menor que depois).</summary>
    public int GamJeomLatePoints { get; set; } = 2;
    public int BodyLevel { get; set; }
    public int HeadLevel { get; set; }
    public VictoryCriteriaEnum VictoryCriteria { get; set; }
}
