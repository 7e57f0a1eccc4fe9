/*
 * Provides the Spanish texts for ILabelsScoreboard. It has the upper-case corner names, the
 * scoring categories and the apply action.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Spanish
{
    public class LabelsScoreboardSpanish : ILabelsScoreboard
    {
        public string Blue => "AZUL";
        public string Red => "ROJO";
        public string Head => "Cabeza";
        /// <summary>
        /// A trailing "+" marks the technical variants of head and body scoring.
        /// </summary>
        public string HeadTech => "Cabeza +";
        public string Body => "Cuerpo";
        public string BodyTech => "Cuerpo +";
        public string Punch => "Puño";
        public string Apply => "APLICAR";
    }
}
