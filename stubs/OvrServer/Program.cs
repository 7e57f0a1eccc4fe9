// Stand-in for the OVR server: see ServidorOvr.cs.
// Usage: OvrServer [port, default 6000] [fights file: one fight a line, the 13 DadosLuta fields joined by '|']
using OvrServer;

int porta = args.Length > 0 ? int.Parse(args[0]) : 6000;
string[] lutas = args.Length > 1 ? File.ReadAllLines(args[1]).Where(l => l.Trim() != "").ToArray() : [];

using var servidor = new ServidorOvr(porta, lutas);
servidor.MensagemRecebida += Console.WriteLine;
servidor.Iniciar();
Console.WriteLine($"OVR stand-in listening on the loopback address, port {servidor.Porta}, {lutas.Length} fight(s). Ctrl+C ends it.");
await Task.Delay(Timeout.Infinite);
