/*
 * Provides the Spanish status texts for ILabelsScore: timeout, rest, not started and finished.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Spanish
{
    public class LabelsScoreSpanish : ILabelsScore
    {
        public string Timeout => "Tiempo Agotado";
        public string RestTime => "Tiempo de Descanso";
        public string NotInitialized => "No Iniciado";
        public string Finished => "Combate Finalizado";
    }
}
