/*
 * Frames messages between STX and ETX bytes and writes each frame whole under a one-permit
 * semaphore, so concurrent senders never interleave on the stream. ConectarAsync must run first:
 * it opens the stream that every send writes to and starts a background loop that reads it. The
 * loop feeds the bytes to a message buffer and acts only on LC replies, handing them to the
 * request that SolicitarLutaAsync left in _respostaLC. Conectado reports whether that loop is
 * still alive.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Service.Ovr
{
    /// <summary>
    /// Cliente TCP do OVR. Cada mensagem é STX (0x01), texto UTF-8 com campos separados por '|', ETX (0x04);
    /// toda mensagem enviada leva o código e o id do equipamento nos dois primeiros campos.
    /// </summary>
    public class OvrCliente : IDisposable
    {
        private const byte STX = 0x01;
        private const byte ETX = 0x04;

        private readonly string _host;
        private readonly int _porta;
        private readonly string _equipamentoId;
        /// <summary>
        /// Holds bytes between reads, since one read may carry part of a message or several; only
        /// the read loop touches it.
        /// </summary>
        private readonly OvrBufferMensagens _buffer = new();
        private readonly SemaphoreSlim _envio = new(1, 1);
        private TcpClient _tcp;
        private NetworkStream _stream;
        private CancellationTokenSource _leituraCts;
        private Task _leitura;
        /// <summary>
        /// Set by SolicitarLutaAsync and completed by the read loop on the next LC reply; a newer
        /// request replaces it, so an earlier caller that is still waiting can only time out.
        /// </summary>
        private TaskCompletionSource<string[]> _respostaLC;

        public OvrCliente(string host, int porta, string equipamentoId)
        {
            _host = host;
            _porta = porta;
            _equipamentoId = equipamentoId;
        }

        /// <summary>Falso depois que a conexão cai ou é encerrada.</summary>
        public bool Conectado => _leitura is { IsCompleted: false };

        /// <summary>
        /// Sends and requests before this point write to a null _stream; the read loop runs on the
        /// thread pool.
        /// </summary>
        public async Task ConectarAsync()
        {
            _tcp = new TcpClient();
            await _tcp.ConnectAsync(_host, _porta);
            _stream = _tcp.GetStream();
            _leituraCts = new CancellationTokenSource();
            _leitura = Task.Run(() => LoopLeituraAsync(_leituraCts.Token));
        }

        public Task DesconectarAsync()
        {
            Dispose();
            return Task.CompletedTask;
        }

        public Task EnviarSR(int round) => EnviarAsync("SR", round);

        public Task EnviarPE(int round) => EnviarAsync("PE", round);

        public Task EnviarTM(int round, int segundos) => EnviarAsync("TM", round, segundos);

        /// <summary>
        /// Fields follow the code and equipment id in parameter order, e.g. EnviarPT(2, "B", 3,
        /// "H", 5, 4, "0:45") with id 7 sends PT|7|2|B|3|H|5|4|0:45.
        /// </summary>
        public Task EnviarPT(int round, string atleta, int pontos, string tecnica, int totalAzul, int totalVermelho, string tempo)
            => EnviarAsync("PT", round, atleta, pontos, tecnica, totalAzul, totalVermelho, tempo);

        public Task EnviarGJ(int round, string atleta, int gamJeoms, int totalAzul, int totalVermelho, string tempo)
            => EnviarAsync("GJ", round, atleta, gamJeoms, totalAzul, totalVermelho, tempo);

        /// <summary>
        /// The bool goes out as 1 or 0, not as True or False.
        /// </summary>
        public Task EnviarVR(int round, string solicitante, string alvo, bool aceito, string tempo)
            => EnviarAsync("VR", round, solicitante, alvo, aceito ? 1 : 0, tempo);

        public Task FinalizarLuta(int round, string vencedor) => EnviarAsync("FL", round, vencedor);

        /// <summary>
        /// Envia LC e aguarda a resposta do OVR: LC|STATUS|id|campos da luta.
        /// Retorna null sem luta (NONE), com STATUS diferente de OK ou sem resposta dentro do timeout.
        /// </summary>
        public async Task<DadosLuta?> SolicitarLutaAsync(TimeSpan timeout)
        {
            // RunContinuationsAsynchronously keeps TrySetResult in the read loop from running this
            // method's continuation inline on the loop's thread.
            var resposta = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Stored before sending, so a reply that arrives before the await below still finds
            // it.
            _respostaLC = resposta;
            await EnviarAsync("LC");

            // On timeout the request stays stored, and a late LC reply completes it with nobody
            // waiting.
            if (await Task.WhenAny(resposta.Task, Task.Delay(timeout)) != resposta.Task)
                return null;

            string[] campos = await resposta.Task;
            // Everything after the id goes to DadosLuta.FromCampos; LC|OK|7|NONE passes this check
            // and hands it the single field NONE.
            if (campos.Length < 4 || campos[1] != "OK")
                return null;
            return DadosLuta.FromCampos(campos[3..]);
        }

        private async Task EnviarAsync(string codigo, params object[] campos)
        {
            // EnviarSR(1) with id 7 gives SR|7|1; a bare LC gives LC|7.
            string texto = string.Join("|", new object[] { codigo, _equipamentoId }.Concat(campos));
            byte[] quadro = [STX, .. Encoding.UTF8.GetBytes(texto), ETX];

            await _envio.WaitAsync();
            try
            {
                await _stream.WriteAsync(quadro);
            }
            finally
            {
                // Released in finally, so a failed write does not block every later send.
                _envio.Release();
            }
        }

        private async Task LoopLeituraAsync(CancellationToken ct)
        {
            byte[] bloco = new byte[4096];
            try
            {
                int lidos;
                // A zero-byte read means the peer closed the connection; cancellation from Dispose
                // or a socket error ends the loop in the catch.
                while ((lidos = await _stream.ReadAsync(bloco, ct)) > 0)
                {
                    // Only the bytes read this time are passed on; the block is reused on the next
                    // read.
                    _buffer.Alimentar(bloco[..lidos]);
                    foreach (byte[] mensagem in _buffer.ExtrairTodas())
                    {
                        // Drops the first and last byte, the STX and ETX, before decoding and
                        // splitting on '|'.
                        string[] campos = Encoding.UTF8.GetString(mensagem, 1, mensagem.Length - 2).Split('|');
                        if (campos[0] == "LC")
                            _respostaLC?.TrySetResult(campos);
                    }
                }
            }
            catch (Exception)
            {
                // Conexão encerrada.
            }
        }

        public void Dispose()
        {
            // Cancelling ends the pending read and disposing the client closes the socket, so the
            // loop finishes and Conectado turns false.
            _leituraCts?.Cancel();
            _tcp?.Dispose();
        }
    }
}
