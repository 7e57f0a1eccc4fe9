/*
 * Provides the Spanish texts behind ILabelsFinishRound. It has the same members as the Portuguese
 * version, and Blue, Apply and Round read the same in both languages.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Spanish
{
    public class LabelsFinishRoundSpanish : ILabelsFinishRound
    {
        public string Title => "Ganador";
        public string Winner => "Seleccione el Ganador del Round";
        public string Blue => "Azul";
        public string Red => "Rojo";
        public string Apply => "Aplicar";
        public string Match => "Pelea";
        public string Round => "Round";
        public string BlueGamJeom => "Gam-Jeom Azul";
        public string RedGamJeom => "Gam-Jeom Rojo";
        public string Points => "puntos";
    }
}
