/*
 * Provides the Portuguese texts behind ILabelsFinishRound: the heading, the prompt to pick a round
 * winner, the corner colours, the apply action and the Gam-Jeom and points captions. Each property
 * returns a fixed string.
 */
using CrossCutting.Settings.Labels.Interfaces;

namespace CrossCutting.Settings.Labels.Portuguese
{
    public class LabelsFinishRoundPortuguese : ILabelsFinishRound
    {
        public string Title => "Vencedor";
        public string Winner => "Selecione o Vencedor do Round";
        public string Blue => "Azul";
        public string Red => "Vermelho";
        public string Apply => "Aplicar";
        public string Match => "Luta";
        public string Round => "Round";
        public string BlueGamJeom => "Gam-Jeom Azul";
        public string RedGamJeom => "Gam-Jeom Vermelho";
        public string Points => "pontos";
    }
}
