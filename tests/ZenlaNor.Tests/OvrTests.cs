/*
 * Runs the OVR link end to end over loopback TCP. Each test gets its own ServidorOvr, started on a
 * free port with one fight queued, whose received messages pile up in a concurrent queue until
 * Dispose stops it. The client tests check the wire text of every message kind and the fight
 * request. A listener that never answers checks the timeout path. The buffer test feeds raw bytes.
 * The last three drive the OvrService singleton through the GlobalRules singleton, so state set by
 * one test stays visible to the next.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CrossCutting.Settings;
using Domain.Entities;
using Domain.Enums;
using OvrServer;
using Service;
using Service.Ovr;

namespace ZenlaNor.Tests;

public class OvrTests : IDisposable
{
    /// <summary>
    /// Thirteen pipe-separated fields that map in order to the DadosLuta expected below; "3|120|60"
    /// become its three integers.
    /// </summary>
    private const string Luta = "L-12|-58kg|Final|Ana|Equipe A|BRA|Bia|Equipe B|KOR|3|120|60|x";
    /// <summary>
    /// Port 0 lets the system choose a free port, read back through Porta; the array is the queue
    /// of fights handed out, so with one entry only the first request gets a fight.
    /// </summary>
    private readonly ServidorOvr _servidor = new(0, new[] { Luta });
    private readonly ConcurrentQueue<string> _recebidas = new();

    public OvrTests()
    {
        // Subscribed before Iniciar, so no message can arrive before the queue listens.
        _servidor.MensagemRecebida += _recebidas.Enqueue;
        _servidor.Iniciar();
    }

    public void Dispose() => _servidor.Dispose();

    /// <summary>
    /// Fails the test after 5 s instead of letting it hang when a message never comes.
    /// </summary>
    private static void Esperar(Func<bool> condicao) => Assert.True(SpinWait.SpinUntil(condicao, 5000));

    [Fact]
    public async Task EachMessageGoesOutInTheOvrFormat()
    {
        // "EQ1" becomes the second field of every message the client sends, as the expected
        // strings show.
        using var cliente = new OvrCliente("localhost", _servidor.Porta, "EQ1");
        await cliente.ConectarAsync();

        await cliente.EnviarSR(1);
        await cliente.EnviarPE(1);
        await cliente.EnviarTM(1, 75);
        await cliente.EnviarPT(2, "B", 3, "L", 5, 2, "1:05");
        await cliente.EnviarGJ(2, "R", 1, 6, 2, "0:40");
        // The bool true goes out as "1" in the VR message.
        await cliente.EnviarVR(3, "B", "R", true, "0:12");
        await cliente.FinalizarLuta(3, "B");

        // The server receives asynchronously, so wait for all seven; the comparison below also
        // checks they arrive in sending order.
        Esperar(() => _recebidas.Count == 7);
        Assert.Equal(new[]
        {
            "SR|EQ1|1", "PE|EQ1|1", "TM|EQ1|1|75", "PT|EQ1|2|B|3|L|5|2|1:05", "GJ|EQ1|2|R|1|6|2|0:40", "VR|EQ1|3|B|R|1|0:12", "FL|EQ1|3|B"
        }, _recebidas);
    }

    [Fact]
    public async Task AFightIsRequestedThenNoneIsLeft()
    {
        using var cliente = new OvrCliente("localhost", _servidor.Porta, "EQ1");
        await cliente.ConectarAsync();

        DadosLuta? dados = await cliente.SolicitarLutaAsync(TimeSpan.FromSeconds(5));

        Assert.Equal(new DadosLuta("L-12", "-58kg", "Final", "Ana", "Equipe A", "BRA", "Bia", "Equipe B", "KOR", 3, 120, 60, "x"), dados);
        // The single fight was used up, so the second request yields null, yet both requests still
        // reach the server as "LC|EQ1".
        Assert.Null(await cliente.SolicitarLutaAsync(TimeSpan.FromSeconds(5)));
        Assert.Equal(new[] { "LC|EQ1", "LC|EQ1" }, _recebidas);
    }

    [Fact]
    public async Task NoAnswerGivesNullAfterTheTimeout()
    {
        // Accepts the connection but never writes, so the request can only end by its timeout.
        var mudo = new TcpListener(IPAddress.Loopback, 0);
        mudo.Start();
        try
        {
            using var cliente = new OvrCliente("localhost", ((IPEndPoint)mudo.LocalEndpoint).Port, "EQ1");
            await cliente.ConectarAsync();
            using TcpClient aceito = await mudo.AcceptTcpClientAsync();

            var relogio = Stopwatch.StartNew();
            Assert.Null(await cliente.SolicitarLutaAsync(TimeSpan.FromMilliseconds(300)));
            // 290 rather than 300 leaves room for timer granularity while still proving the client
            // waited.
            Assert.True(relogio.ElapsedMilliseconds >= 290);
        }
        finally
        {
            mudo.Stop();
        }
    }

    [Fact]
    public void TheBufferJoinsFramesSplitAcrossReadsAndDropsBytesBeforeStx()
    {
        var buffer = new OvrBufferMensagens();

        // 0x7A and 0x0A come before the STX byte 0x01 and are dropped; with no 0x04 yet the frame
        // is incomplete, so nothing is extracted.
        buffer.Alimentar([0x7A, 0x0A, 0x01, (byte)'L', (byte)'C']);
        Assert.Empty(buffer.ExtrairTodas());
        // 0x04 closes "LC|OK", then "T" forms a whole frame, and the trailing 0x01 starts one that
        // stays in the buffer; extracted frames keep their STX and 0x04 bytes.
        buffer.Alimentar([(byte)'|', (byte)'O', (byte)'K', 0x04, 0x01, (byte)'T', 0x04, 0x01]);

        Assert.Equal(new[] { "\u0001LC|OK\u0004", "\u0001T\u0004" }, buffer.ExtrairTodas().Select(Encoding.UTF8.GetString));
    }

    [Fact]
    public async Task TheServiceConnectsAndMirrorsARoundStartedThenPaused()
    {
        GlobalRules regras = GlobalRules.GetInstance();
        (regras.OvrHabilitado, regras.OvrHost, regras.OvrPorta, regras.OvrEquipamentoId) = (true, "localhost", _servidor.Porta, "EQ9");
        OvrService servico = OvrService.Instancia;
        // 1 min 30 s of round time is 90 seconds, hence "TM|EQ9|1|90" once the match runs.
        var partida = new CurrentMatch(new MatchConfiguration { RoundTime = new DateTime().AddMinutes(1).AddSeconds(30) });
        servico.SetCurrentMatch(partida);

        await servico.ConectarAsync();
        Esperar(() => servico.Estado == EstadoConexaoOvr.Conectado);
        await Task.Delay(200); // the service resends a running match's state right after connecting: this one is not running yet

        partida.MatchStatus = MatchStatusEnum.Running;
        // The test raises the change itself after setting MatchStatus, which is what makes the
        // service send TM.
        partida.OnPropertyChanged("Status");
        Esperar(() => _recebidas.Contains("TM|EQ9|1|90"));
        partida.MatchStatus = MatchStatusEnum.Paused;
        partida.OnPropertyChanged("Status");
        Esperar(() => _recebidas.Contains("PE|EQ9|1"));

        // The first message after connecting is the SR.
        Assert.Equal("SR|EQ9|1", _recebidas.First());
        await servico.DesconectarAsync();
        Assert.Equal(EstadoConexaoOvr.Desconectado, servico.Estado);
    }

    [Fact]
    public async Task AJudgesPointGoesToTheOvrOnceTheJudgesConfirmIt()
    {
        GlobalRules regras = GlobalRules.GetInstance();
        (regras.OvrHabilitado, regras.OvrHost, regras.OvrPorta, regras.OvrEquipamentoId) = (true, "localhost", _servidor.Porta, "EQ9");
        (regras.PunchPoints, regras.JudgesCountToConfirm) = (1, 2);
        OvrService servico = OvrService.Instancia;
        var partida = new CurrentMatch(new MatchConfiguration { RoundTime = new DateTime().AddMinutes(1).AddSeconds(30), Rounds = 3, MaxGamJeom = 5, DifferentialScore = 12 });
        servico.SetCurrentMatch(partida);
        await servico.ConectarAsync();
        Esperar(() => servico.Estado == EstadoConexaoOvr.Conectado);
        try
        {
            using var partidaServico = new MatchByPointsService(partida, false);
            partidaServico.Run();
            // Two judge frames reach the count of two, so exactly one PT is expected; its clock
            // still reads 1:30 because no timer ticks in these tests.
            partidaServico.Update(new FrameRecept { Device = DeviceEnum.Judge1, Value = 0 });
            partidaServico.Update(new FrameRecept { Device = DeviceEnum.Judge2, Value = 0 });
            partidaServico.RunOrPause();

            // Waits for the pause sent after the point, so every PT has arrived before counting
            // them.
            Esperar(() => _recebidas.SkipWhile(m => !m.StartsWith("PT")).Contains("PE|EQ9|1"));
            Assert.Equal(new[] { "PT|EQ9|1|B|1|F|1|0|1:30" }, _recebidas.Where(m => m.StartsWith("PT")));
        }
        finally
        {
            // Leaves the singleton disconnected for later tests even if an assertion fails.
            await servico.DesconectarAsync();
        }
    }

    [Fact]
    public async Task TheServiceReconnectsWhenTheOvrDropsTheConnection()
    {
        var ovr = new TcpListener(IPAddress.Loopback, 0);
        ovr.Start();
        GlobalRules regras = GlobalRules.GetInstance();
        (regras.OvrHabilitado, regras.OvrHost, regras.OvrPorta) = (true, "localhost", ((IPEndPoint)ovr.LocalEndpoint).Port);
        OvrService servico = OvrService.Instancia;
        try
        {
            await servico.ConectarAsync();
            // Accepting and at once disposing closes the first link from the OVR side.
            using (await ovr.AcceptTcpClientAsync()) { } // the OVR drops the link

            Task<TcpClient> segunda = ovr.AcceptTcpClientAsync();
            // The service must dial again within 10 s for this second accept to complete.
            Assert.True(segunda.Wait(10000));
            using TcpClient reconectado = segunda.Result;
            Esperar(() => servico.Estado == EstadoConexaoOvr.Conectado);
        }
        finally
        {
            await servico.DesconectarAsync();
            ovr.Stop();
        }
    }
}
