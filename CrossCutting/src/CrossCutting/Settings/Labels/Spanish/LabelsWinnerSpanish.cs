/*
 * Provides the Spanish texts for ILabelsWinner, a victory caption in Vitory and an upper-case
 * Winner heading.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Spanish
{
    public class LabelsWinnerSpanish : ILabelsWinner
    {
        public string Vitory => "Victoria";
        public string Winner => "GANADOR";
    }
}
