using System.Linq;

namespace Service.Ovr
{
    /// <summary>
    /// Dados básicos da luta recebidos do OVR após LC com STATUS=OK.
    /// </summary>
    public record DadosLuta(
        string LutaId,
        string Categoria,
        string Fase,
        string NomeChung,   // Azul
        string EquipeChung,
        string NacaoChung,
        string NomeHong,    // Vermelho
        string EquipeHong,
        string NacaoHong,
        int Rounds,
        int SegundosRound,
        int SegundosDescanso,
        string Extra)
    {
        /// <summary>
        /// Constrói a partir do array de campos da mensagem LC
        /// (campos a partir do índice 2, após STATUS e ID).
        /// </summary>
        public static DadosLuta FromCampos(string[] campos)
        {
            if (campos.Length == 0 || campos[0] == "NONE") return null;

            return new DadosLuta(
                LutaId:         campos.ElementAtOrDefault(0) ?? "",
                Categoria:      campos.ElementAtOrDefault(1) ?? "",
                Fase:           campos.ElementAtOrDefault(2) ?? "",
                NomeChung:      campos.ElementAtOrDefault(3) ?? "",
                EquipeChung:    campos.ElementAtOrDefault(4) ?? "",
                NacaoChung:     campos.ElementAtOrDefault(5) ?? "",
                NomeHong:       campos.ElementAtOrDefault(6) ?? "",
                EquipeHong:     campos.ElementAtOrDefault(7) ?? "",
                NacaoHong:      campos.ElementAtOrDefault(8) ?? "",
                Rounds:         int.TryParse(campos.ElementAtOrDefault(9), out var r) ? r : 3,
                SegundosRound:  int.TryParse(campos.ElementAtOrDefault(10), out var s) ? s : 120,
                SegundosDescanso: int.TryParse(campos.ElementAtOrDefault(11), out var d) ? d : 60,
                Extra:          campos.ElementAtOrDefault(12) ?? ""
            );
        }
    }
}
