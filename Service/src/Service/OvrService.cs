/*
 * Mirrors a running match to an OVR endpoint through one lazily created instance that owns a TCP
 * client. ConectarAsync starts a background loop that builds an OvrCliente from GlobalRules
 * settings, waits longer after each failed attempt, and resends the current round state after
 * every successful connection. Status changes on the match given to SetCurrentMatch drive pause
 * and resume messages and a one-second TM timer. Logs raised by MatchServiceBase become point,
 * penalty and winner messages. Sends from event handlers and the timer are skipped while Cliente
 * is null and are not awaited.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using CrossCutting.Settings;
using Domain.Entities;
using Domain.Enums;
using Service.Ovr;

namespace Service
{
    /// <summary>
    /// Serviço interno que espelha os eventos da luta para o OVR via TCP.
    /// Gerencia reconexão automática e o envio periódico de TM.
    /// </summary>
    public class OvrService : IDisposable
    {
        private static OvrService _instancia;
        /// <summary>
        /// Created on first access, and the constructor is private, so every caller shares this
        /// instance and its static log subscription.
        /// </summary>
        public static OvrService Instancia => _instancia ??= new OvrService();

        public OvrCliente Cliente { get; private set; }
        /// <summary>
        /// Raised from the Estado setter, which also runs inside the background reconnection loop,
        /// so handlers may be called off the thread that called ConectarAsync.
        /// </summary>
        public event Action<EstadoConexaoOvr> EstadoAlterado;

        private CurrentMatch _currentMatch;
        private Timer _timerTM;
        /// <summary>
        /// Belongs to the current reconnection loop and is replaced on each ConectarAsync, which
        /// cancels the previous loop first.
        /// </summary>
        private CancellationTokenSource _reconectarCts;

        private EstadoConexaoOvr _estado;
        public EstadoConexaoOvr Estado
        {
            get => _estado;
            private set
            {
                // Assigning the same state again raises nothing, so subscribers see only real
                // transitions.
                if (_estado == value) return;
                _estado = value;
                EstadoAlterado?.Invoke(value);
            }
        }

        private OvrService()
        {
            // Stays subscribed for the lifetime of the instance and is removed only in Dispose.
            MatchServiceBase.LogAdicionado += OnLogAdicionado;
        }

        public void SetCurrentMatch(CurrentMatch match)
        {
            // Detaching the previous match stops it from driving OVR messages after it has been
            // replaced.
            if (_currentMatch != null)
                _currentMatch.PropertyChanged -= OnMatchPropertyChanged;

            _currentMatch = match;

            if (_currentMatch != null)
                _currentMatch.PropertyChanged += OnMatchPropertyChanged;
        }

        // ─── CONEXÃO / RECONEXÃO ───────────────────────────────────────────

        public async Task ConectarAsync()
        {
            // A second call while a loop is connecting or connected returns without starting
            // another loop.
            if (Estado == EstadoConexaoOvr.Conectado || Estado == EstadoConexaoOvr.Conectando)
                return;

            _reconectarCts?.Cancel();
            _reconectarCts = new CancellationTokenSource();
            var ct = _reconectarCts.Token;

            // Not awaited, so the returned task completes before any connection attempt has
            // finished.
            _ = Task.Run(() => LoopReconexaoAsync(ct), ct);
        }

        public async Task DesconectarAsync()
        {
            // Cancelling first stops the loop from reconnecting while the client below is being
            // closed.
            _reconectarCts?.Cancel();
            PararTimerTM();

            if (Cliente != null)
            {
                await Cliente.DesconectarAsync();
                Cliente.Dispose();
                Cliente = null;
            }

            Estado = EstadoConexaoOvr.Desconectado;
        }

        private async Task LoopReconexaoAsync(CancellationToken ct)
        {
            var regras = GlobalRules.GetInstance();
            // Delays in seconds, indexed by consecutive failures, with the last value repeated.
            // The first failure waits 1 s, the fourth waits 8 s, and the sixth uses Math.Min(5, 4)
            // = 4, so it waits 10 s.
            int[] backoffs = { 1, 2, 4, 8, 10 };
            int tentativa = 0;

            while (!ct.IsCancellationRequested)
            {
                Estado = EstadoConexaoOvr.Conectando;

                try
                {
                    var cliente = new OvrCliente(regras.OvrHost, regras.OvrPorta, regras.OvrEquipamentoId);
                    await cliente.ConectarAsync();

                    Cliente = cliente;
                    Estado = EstadoConexaoOvr.Conectado;
                    // A successful connection resets the backoff, so the next drop waits 1 s
                    // again.
                    tentativa = 0;

                    // Runs before the wait loop, so the OVR receives the round state before the
                    // next polling cycle.
                    await RetomarEstadoAsync(cliente);

                    // Aguarda até desconectar
                    while (!ct.IsCancellationRequested && Cliente != null && cliente.Conectado)
                    {
                        // Polls every 500 ms. Cancellation here throws OperationCanceledException,
                        // which ends the outer loop. If Cliente was cleared while the link is
                        // still up and no cancellation was requested, the outer loop starts a new
                        // attempt.
                        await Task.Delay(500, ct);
                    }
                    // A dropped link becomes an exception so the catch below applies the backoff
                    // delay.
                    if (!cliente.Conectado)
                        throw new System.IO.IOException("Conexão com o OVR encerrada.");
                }
                catch (OperationCanceledException) { break; }
                catch (Exception ex)
                {
                    Cliente?.Dispose();
                Cliente = null;
                    Estado = EstadoConexaoOvr.Desconectado;

                    int delay = backoffs[Math.Min(tentativa, backoffs.Length - 1)];
                    tentativa++;

                    try { await Task.Delay(TimeSpan.FromSeconds(delay), ct); }
                    catch (OperationCanceledException) { break; }
                }
            }

            // Runs however the loop ends, so no TM timer outlives the loop.
            PararTimerTM();
            Estado = EstadoConexaoOvr.Desconectado;
        }

        /// <summary>
        /// Após reconexão, reenvia o estado atual da luta ao OVR
        /// para que ele accompanhia onde parou.
        /// </summary>
        private async Task RetomarEstadoAsync(OvrCliente cliente)
        {
            // Only a running match is resumed. Otherwise nothing is sent and the timer stays off.
            if (_currentMatch == null || !_currentMatch.IsRunning) return;

            int round = _currentMatch.CurrentRound;
            // Remaining clock in seconds, for example 1:30 gives 90.
            int segundos = _currentMatch.CurrentTime.Minute * 60 + _currentMatch.CurrentTime.Second;

            // Sent in the order pause, resume, then time, so the OVR restarts the round from the
            // current clock.
            await cliente.EnviarPE(round);
            await cliente.EnviarSR(round);
            await cliente.EnviarTM(round, segundos);

            IniciarTimerTM();
        }

        // ─── OBSERVAÇÃO DE STATUS DA LUTA ──────────────────────────────────

        private void OnMatchPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only status changes matter. Other property notifications are ignored.
            if (e.PropertyName != "Status") return;
            if (_currentMatch == null || Cliente == null) return;
            if (!GlobalRules.GetInstance().OvrHabilitado) return;

            switch (_currentMatch.MatchStatus)
            {
                case MatchStatusEnum.Paused:
                    PararTimerTM();
                    // The timer stops before PE is sent, so no TM follows the pause.
                    _ = Cliente.EnviarPE(_currentMatch.CurrentRound);
                    break;

                case MatchStatusEnum.Running:
                    _ = Cliente.EnviarSR(_currentMatch.CurrentRound);
                    IniciarTimerTM();
                    break;

                // Any non-running status only stops the timer and sends nothing.
                case MatchStatusEnum.ReadyToStart:
                case MatchStatusEnum.RestTime:
                case MatchStatusEnum.Finished:
                case MatchStatusEnum.NotInitialized:
                    PararTimerTM();
                    break;
            }
        }

        // ─── OBSERVAÇÃO DE LOGS NOVOS (pontuações, GJ, finalização) ───────

        private void OnLogAdicionado(MatchLog log)
        {
            if (Cliente == null || !GlobalRules.GetInstance().OvrHabilitado) return;
            if (_currentMatch == null) return;

            // Segundos decorridos no round (computado pelo OvrService)
            string tempoRound = $"{log.RoundTime.Minute}:{log.RoundTime.Second:D2}";

            // tempoRound formats the log's round time as M:SS, for example minute 1 and second 5
            // give "1:05".
            switch (log.History)
            {
                case LogHistoryEnum.Hardware
                    or LogHistoryEnum.Joystick
                    or LogHistoryEnum.AddScoreboard:
                    {
                        // Com Device, é o toque de um juiz ainda não confirmado (ou um hit sem pontos)
                        if (log.Hit == null || log.Athlete == null || log.Device != null) return;

                        // A log with a Device attached has already returned above, so only
                        // confirmed hits reach this point. GamJeom is reported with the athlete's
                        // current penalty count from the match, not with a delta.
                        if (log.Hit == HitEnum.GamJeom)
                        {
                            string idGj = log.Athlete == AthleteWinnerEnum.Blue ? "B" : "R";
                            int gjAtual = idGj == "B" ? _currentMatch.BlueGamJeom : _currentMatch.RedGamJeom;
                            _ = Cliente.EnviarGJ(log.Round, idGj, gjAtual, log.TotalBluePoints, log.TotalRedPoints, tempoRound);
                            break;
                        }

                        var (atleta, pontos, tecnica) = MapearHit(log.Hit.Value, log.Athlete.Value);
                        // Hits with no OVR technique are dropped without sending anything.
                        if (tecnica == null) break;

                        _ = Cliente.EnviarPT(log.Round, atleta, pontos, tecnica, log.TotalBluePoints, log.TotalRedPoints, tempoRound);
                        break;
                    }

                case LogHistoryEnum.MatchWinner:
                    {
                        if (log.Athlete == null) break;
                        // The timer stops before the finish message is sent.
                        PararTimerTM();
                        string ganhadorId = log.Athlete == AthleteWinnerEnum.Blue ? "B" : "R";
                        _ = Cliente.FinalizarLuta(log.Round, ganhadorId);
                        break;
                    }
            }
        }

        // Mapeia HitEnum + AthleteWinnerEnum → (atleta, pontos, tecnica)
        // Técnicas OVR: L=cabeça, P=tronco, M=tronco com técnica, F=soco
        private static (string atleta, int pontos, string tecnica) MapearHit(HitEnum hit, AthleteWinnerEnum atleta)
        {
            string id = atleta == AthleteWinnerEnum.Blue ? "B" : "R";
            var regras = GlobalRules.GetInstance();

            switch (hit)
            {
                // Head and HeadTech both map to L and differ only in their configured points.
                case HitEnum.Head:
                    return (id, regras.HeadPoints, "L");
                case HitEnum.HeadTech:
                    return (id, regras.HeadTechPoints, "L");
                case HitEnum.Body:
                    return (id, regras.BodyPoints, "P");
                case HitEnum.BodyTech:
                    return (id, regras.BodyTechPoints, "M");
                case HitEnum.Punch:
                    return (id, regras.PunchPoints, "F");
                default:
                    // A null technique tells the caller to skip the hit.
                    return (id, 0, null);
            }
        }

        // ─── TIMER TM ──────────────────────────────────────────────────────

        private void IniciarTimerTM()
        {
            PararTimerTM();
            // Fires once immediately and then every 1000 ms. Stopping first keeps only one timer
            // active.
            _timerTM = new Timer(OnTimerTM, null, 0, 1000);
        }

        private void PararTimerTM()
        {
            _timerTM?.Dispose();
            _timerTM = null;
        }

        private void OnTimerTM(object state)
        {
            if (_currentMatch == null || !_currentMatch.IsRunning || Cliente == null) return;

            int segundos = _currentMatch.CurrentTime.Minute * 60 + _currentMatch.CurrentTime.Second;
            int round = _currentMatch.CurrentRound;

            _ = Cliente.EnviarTM(round, segundos);

            // A final TM with 0 seconds is sent before the timer stops itself.
            if (segundos <= 0) PararTimerTM();
        }

        // ─── VIDEO REPLAY ──────────────────────────────────────────────────

        /// <summary>
        /// Envia uma mensagem VR ao OVR.
        /// solicitante/alvo: "B" ou "R".
        /// tempo: segundos decorridos no round no formato "M:SS" ou "".
        /// </summary>
        public Task EnviarVideoReplay(int round, string solicitante, string alvo, bool aceito, string tempo)
        {
            // When there is no connection, the call returns a completed task and sends nothing.
            if (Cliente == null) return Task.CompletedTask;
            return Cliente.EnviarVR(round, solicitante, alvo, aceito, tempo);
        }

        // ─── DISPOSE ───────────────────────────────────────────────────────

        public void Dispose()
        {
            // Removes the static subscription added in the constructor, then stops the timer and
            // the loop and disposes the client.
            MatchServiceBase.LogAdicionado -= OnLogAdicionado;
            PararTimerTM();
            _reconectarCts?.Cancel();
            Cliente?.Dispose();
        }
    }
}
