// Stand-in for the OVR server (the competition's results and video-replay system), which is not available here.
// It listens on the loopback address only, reports each message it receives, and answers each LC with the
// next fight of its list (the 13 DadosLuta fields joined by '|'), or NONE once the list has none left.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace OvrServer;

public class ServidorOvr : IDisposable
{
    private readonly TcpListener _listener;
    private readonly Queue<string> _lutas;

    public event Action<string>? MensagemRecebida;

    public int Porta => ((IPEndPoint)_listener.LocalEndpoint).Port;

    public ServidorOvr(int porta, IEnumerable<string> lutas)
    {
        _listener = new TcpListener(IPAddress.Loopback, porta);
        _lutas = new Queue<string>(lutas);
    }

    public void Iniciar()
    {
        _listener.Start();
        _ = AceitarAsync();
    }

    public void Dispose() => _listener.Stop();

    private async Task AceitarAsync()
    {
        try
        {
            while (true)
                _ = AtenderAsync(await _listener.AcceptTcpClientAsync());
        }
        catch (Exception)
        {
            // Servidor parado.
        }
    }

    private async Task AtenderAsync(TcpClient cliente)
    {
        using (cliente)
        {
            NetworkStream stream = cliente.GetStream();
            Decoder decoder = Encoding.UTF8.GetDecoder();
            byte[] bloco = new byte[4096];
            char[] caracteres = new char[4096];
            string recebido = "";
            int lidos;
            try
            {
                while ((lidos = await stream.ReadAsync(bloco)) > 0)
                {
                    recebido += new string(caracteres, 0, decoder.GetChars(bloco, 0, lidos, caracteres, 0));
                    int etx;
                    while ((etx = recebido.IndexOf('\u0004')) >= 0)
                    {
                        int stx = recebido.LastIndexOf('\u0001', etx);
                        if (stx >= 0)
                            await TratarAsync(stream, recebido[(stx + 1)..etx]);
                        recebido = recebido[(etx + 1)..];
                    }
                }
            }
            catch (IOException)
            {
                // Cliente desconectado.
            }
        }
    }

    private async Task TratarAsync(NetworkStream stream, string mensagem)
    {
        MensagemRecebida?.Invoke(mensagem);

        string[] campos = mensagem.Split('|');
        if (campos[0] != "LC")
            return;

        string luta;
        lock (_lutas)
            luta = _lutas.Count > 0 ? _lutas.Dequeue() : "NONE";
        string equipamentoId = campos.Length > 1 ? campos[1] : "";
        await stream.WriteAsync(Encoding.UTF8.GetBytes($"\u0001LC|OK|{equipamentoId}|{luta}\u0004"));
    }
}
