/*
 * Portuguese scoreboard captions, also the factory fallback; the technical variants use a plus
 * sign instead of the English Tech. suffix.
 */
namespace CrossCutting.Settings.Labels.Portuguese;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsScoreboardPortuguese : ILabelsScoreboard
{
    public string Blue => "AZUL";
    public string Red => "VERMELHO";
    public string Head => "Cabeça";
    public string HeadTech => "Cabeça +";
    public string Body => "Tronco";
    public string BodyTech => "Tronco +";
    public string Punch => "Soco";
    public string Apply => "APLICAR";
}
