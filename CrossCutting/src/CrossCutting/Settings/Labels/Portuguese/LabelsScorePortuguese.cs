/*
 * Portuguese status texts for the score display, also LabelsScoreFactory's fallback.
 */
namespace CrossCutting.Settings.Labels.Portuguese;

using CrossCutting.Settings.Labels.Interfaces;

public class LabelsScorePortuguese : ILabelsScore
{
    public string Timeout => "Pausado";
    public string RestTime => "Intervalo";
    public string NotInitialized => "Não Iniciado";
    public string Finished => "Luta Finalizada";
}
