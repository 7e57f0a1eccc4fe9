/*
 * Checks SerialConnection against a simulated sensor receiver. A background task ignores the first
 * "v" handshake, answers the second with "v1s10n", then writes the same two comma-separated frames
 * every 100 ms until cancelled. So the first Connect returns -1 and the second returns the port
 * number. Body sensors are enabled and head sensors disabled, so a blue body frame must reach the
 * attached observer and no blue head frame may.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Ports;
using CrossCutting.Patterns.ObserverPattern;
using CrossCutting.Settings;
using Domain.Enums;

namespace ZenlaNor.Tests;

// The sensors' receiver is a device: socat puts a pseudo-terminal in its place, linked as COM<n> in the
// working folder, and the test plays the receiver's side of the protocol on the other end.
public class SerialConnectionTests
{
    /// <summary>
    /// The queue itself serves as the observer; null frames are skipped so the assertions can read
    /// fields without a null check.
    /// </summary>
    private class Observador : ConcurrentQueue<FrameRecept>, IObserver
    {
        public void Update(FrameRecept frameRecept)
        {
            if (frameRecept != null)
                Enqueue(frameRecept);
        }
    }

    [Fact]
    public async Task FramesOfEnabledSensorsReachTheObserversAfterTheHandshake()
    {
        const int porta = 37;
        // Old links are removed so the wait below only sees links made by this socat.
        File.Delete($"COM{porta}");
        File.Delete($"COM{porta}.receptor");
        using Process socat = Process.Start("socat", $"pty,raw,echo=0,link=COM{porta} pty,raw,echo=0,link=COM{porta}.receptor");
        try
        {
            // The result is not asserted; if the links never appear, Open fails instead.
            SpinWait.SpinUntil(() => File.Exists($"COM{porta}") && File.Exists($"COM{porta}.receptor"), 5000);
            using var receptor = new SerialPort($"COM{porta}.receptor", 115200) { ReadTimeout = 5000 };
            receptor.Open();
            using var fim = new CancellationTokenSource();
            Task dispositivo = Task.Run(() =>
            {
                Assert.Equal("v", receptor.ReadLine()); // the first handshake goes unanswered
                Assert.Equal("v", receptor.ReadLine());
                receptor.WriteLine("v1s10n");
                while (!fim.IsCancellationRequested)
                {
                    Thread.Sleep(100);
                    receptor.Write("25,1,90\n30,3,80\n");
                }
            });

            SerialConnection conexao = SerialConnection.GetInstance(1);
            conexao.SetBodyEnabled(true);
            conexao.SetHeadEnabled(false);
            var frames = new Observador();
            conexao.Attach(frames);

            // The unanswered first handshake makes this attempt fail with -1.
            Assert.Equal(-1, conexao.Connect(porta));
            Assert.False(conexao.IsConnected);
            Assert.Equal(porta, conexao.Connect(porta));

            Assert.True(conexao.IsConnected);
            Assert.True(conexao.BlueBodyIsConnected);
            Assert.False(conexao.BlueHeadIsConnected);
            Assert.Contains(frames, f => (f.Device, f.Value, f.Battery) == (DeviceEnum.BlueBody, 25, 90));
            Assert.DoesNotContain(frames, f => f.Device == DeviceEnum.BlueHead);

            conexao.Detach(frames);
            // The observer is detached before disconnecting, so no frame lands in it afterwards.
            conexao.Disconnected();
            Assert.False(conexao.IsConnected);
            fim.Cancel();
            // Awaiting surfaces any assertion that failed on the device side.
            await dispositivo;
        }
        finally
        {
            // Kill in finally so the pseudo-terminals never outlive the test.
            socat.Kill();
        }
    }
}
