using System.Collections.Generic;
using System.Linq;

namespace Service.Ovr
{
    /// <summary>
    /// Acumula bytes recebidos via stream e extrai mensagens completas
    /// delimitadas por STX (0x01) e ETX (0x04).
    /// </summary>
    public class OvrBufferMensagens
    {
        private readonly List<byte> _buf = new();

        public void Alimentar(byte[] dados) => _buf.AddRange(dados);

        /// <summary>
        /// Retorna todas as mensagens completas disponíveis (incluindo STX e ETX).
        /// Descarta bytes fora de quadro.
        /// </summary>
        public List<byte[]> ExtrairTodas()
        {
            var resultado = new List<byte[]>();

            while (true)
            {
                int stx = _buf.IndexOf((byte)0x01);
                if (stx < 0)
                {
                    _buf.Clear();
                    break;
                }
                if (stx > 0) _buf.RemoveRange(0, stx); // descarta lixo antes do STX

                int etx = _buf.IndexOf((byte)0x04, 1);
                if (etx < 0) break; // mensagem incompleta, aguarda mais dados

                // Extrai [STX ... ETX] incluindo os delimitadores
                resultado.Add(_buf.Take(etx + 1).ToArray());
                _buf.RemoveRange(0, etx + 1);
            }

            return resultado;
        }
    }
}
