using CrossCutting.Settings;

namespace Domain.Entities;

public class GlobalRulesModel
{
    public int Id { get; set; }
    public LanguageEnum Language { get; set; }
    public byte[] Logo { get; set; }
    public bool OldVersion { get; set; }
    public int MatchConfigurationId { get; set; }
    public MatchConfiguration MatchConfiguration { get; set; }
    public int HeadPoints { get; set; }
    public int HeadTechPoints { get; set; }
    public int BodyPoints { get; set; }
    public int BodyTechPoints { get; set; }
    public int PunchPoints { get; set; }
    public int JudgesCountToConfirm { get; set; }
    /// <summary>JSON da configuração de joysticks (botões e movimentos) na base, para não depender do arquivo local.</summary>
    public string? JoystickConfig { get; set; }
}
