/*
 * Drives the match services only through their public calls and checks the totals, statuses and
 * winners that result. Each test starts from NovaPartida, which rewrites shared singletons (the
 * GlobalRules values, the sensors of SerialConnection instance 0 and the static
 * RequestRoundWinner) before building a match that is ready to start. A test can therefore change
 * these for itself, but anything NovaPartida does not reset, such as the sensors of the other
 * connection instances, stays as the last test left it.
 */
using CrossCutting.Settings;
using Domain.Entities;
using Domain.Enums;
using Service;

namespace ZenlaNor.Tests;

// The match services as FrmManager joins them: a match from its configuration, the service built on it, and the
// sensors' and judges' frames handed to Update as SerialConnection hands them on. See Wpf.cs for the clock.
public class MatchServiceTests
{
    /// <summary>
    /// Sets head 3, head technique 2, body 2, body technique 2, punch 1 and two judges to confirm;
    /// with sensor levels of 20, the first test shows that 20 does not score and 21 does.
    /// </summary>
    private static CurrentMatch NovaPartida(VictoryCriteriaEnum criterio, int rounds, int diferenca = 12)
    {
        GlobalRules regras = GlobalRules.GetInstance();
        (regras.HeadPoints, regras.HeadTechPoints, regras.BodyPoints, regras.BodyTechPoints, regras.PunchPoints, regras.JudgesCountToConfirm) = (3, 2, 2, 2, 1, 2);
        SerialConnection.GetInstance(0).SetBodyEnabled(true);
        SerialConnection.GetInstance(0).SetHeadEnabled(true);
        // Cleared for every test because it is static; only the rounds test sets it.
        MatchServiceBase.RequestRoundWinner = null;
        return new CurrentMatch(new MatchConfiguration
        {
            DifferentialScore = diferenca,
            MaxGamJeom = 5,
            Rounds = rounds,
            RoundTime = new DateTime().AddMinutes(1).AddSeconds(30),
            RestTime = new DateTime().AddMinutes(1),
            BodyLevel = 20,
            HeadLevel = 20,
            VictoryCriteria = criterio
        })
        { MatchStatus = MatchStatusEnum.ReadyToStart };
    }

    /// <summary>
    /// Battery is always 90; only Device and Value vary.
    /// </summary>
    private static void Frame(MatchServiceBase servico, DeviceEnum device, int value) => servico.Update(new FrameRecept { Device = device, Value = value, Battery = 90 });

    // The round's clock runs out: the operator pauses, then calls time.
    private static void FimDoRound(MatchServiceBase servico)
    {
        servico.RunOrPause();
        servico.Timeout();
    }

    [Fact]
    public void SensorsScoreOverTheirLevelAndTwoJudgesConfirmATechnique()
    {
        CurrentMatch partida = NovaPartida(VictoryCriteriaEnum.Points, 3);
        using var servico = new MatchByPointsService(partida, false);
        servico.Run();

        // Blue body 21 gives blue 2. Red body 20 scores nothing but is still recorded as a Hit.
        // Red head 21 gives red 3.
        Frame(servico, DeviceEnum.BlueBody, 21);
        Frame(servico, DeviceEnum.RedBody, 20);
        Frame(servico, DeviceEnum.RedHead, 21);
        Assert.Equal((2, 3), (partida.TotalBluePoints, partida.TotalRedPoints));
        Assert.Equal(new[] { HitEnum.Hit, HitEnum.Head }, partida.RedHits);

        // Two judges with value 1 confirm a 2-point technique for blue, taking blue from 2 to 4.
        Frame(servico, DeviceEnum.Judge1, 1);
        Frame(servico, DeviceEnum.Judge2, 1);
        Assert.Equal(4, partida.TotalBluePoints);

        // Red body 25 gives red 2 for a total of 5; Judge1 alone with value 2 adds nothing, since
        // two judges are needed.
        Frame(servico, DeviceEnum.RedBody, 25);
        Frame(servico, DeviceEnum.Judge1, 2);
        Assert.Equal(5, partida.TotalRedPoints);

        // While paused, a blue head frame of 50 leaves blue at 4.
        servico.RunOrPause();
        Frame(servico, DeviceEnum.BlueHead, 50);
        Assert.Equal((MatchStatusEnum.Paused, 4), (partida.MatchStatus, partida.TotalBluePoints));
    }

    [Fact]
    public void WithoutSensorsOneJudgeScoresWhenTheRulesAskForOne()
    {
        CurrentMatch partida = NovaPartida(VictoryCriteriaEnum.Points, 3);
        GlobalRules.GetInstance().JudgesCountToConfirm = 1;
        // Disables every instance, while NovaPartida turns back on only instance 0.
        foreach (SerialConnection conexao in SerialConnection.GetAllInstance())
        {
            conexao.SetBodyEnabled(false);
            conexao.SetHeadEnabled(false);
        }
        using var servico = new MatchByPointsService(partida, false);
        servico.Run();

        Frame(servico, DeviceEnum.Judge1, 1);
        Frame(servico, DeviceEnum.Judge2, 1);
        Frame(servico, DeviceEnum.Judge3, 5);
        Assert.Equal((2, 3), (partida.TotalBluePoints, partida.TotalRedPoints));
    }

    [Fact]
    public void TheScoreboardAddsTheOperatorsPointsToItsPausedCopy()
    {
        // Built as the scoreboard service on a paused match and never started with Run, yet head 3
        // for blue and body technique 2 for red are still added.
        CurrentMatch copia = NovaPartida(VictoryCriteriaEnum.Points, 3);
        copia.MatchStatus = MatchStatusEnum.Paused;
        using var servico = new MatchByPointsService(copia, true);

        servico.AddBlueHeadPoint(false);
        servico.AddRedBodyTechPoint(false);

        Assert.Equal((3, 2), (copia.TotalBluePoints, copia.TotalRedPoints));
    }

    [Fact]
    public void AGamJeomScoresForTheOpponentAndTheLastOneEndsTheMatch()
    {
        CurrentMatch partida = NovaPartida(VictoryCriteriaEnum.Points, 3);
        using var servico = new MatchByPointsService(partida, false);
        servico.Run();

        // Blue's gam-jeom gives red 1 point, and removing it takes that point back.
        servico.AddBlueGamJeom();
        Assert.Equal((0, 1), (partida.TotalBluePoints, partida.TotalRedPoints));
        servico.RemoveBlueGamJeom();
        Assert.Equal((0, 0), (partida.TotalBluePoints, partida.TotalRedPoints));

        // Four red gam-jeoms keep the match running; the fifth reaches MaxGamJeom 5, and blue
        // wins.
        for (int i = 0; i < 4; i++)
            servico.AddRedGamJeom();
        Assert.True(partida.IsRunning);
        servico.AddRedGamJeom();
        Assert.Equal((MatchStatusEnum.Finished, AthleteWinnerEnum.Blue), (partida.MatchStatus, partida.AthleteWinner));
    }

    [Fact]
    public void ATieAfterTheLastRoundGoesToAGoldenRoundThatTwoPointsWin()
    {
        // One round with no points, so the round ends tied.
        CurrentMatch partida = NovaPartida(VictoryCriteriaEnum.Points, 1);
        using var servico = new MatchByPointsService(partida, false);
        servico.Run();

        FimDoRound(servico);
        Assert.Equal((MatchStatusEnum.RestTime, true), (partida.MatchStatus, partida.IsGoldenRound));
        servico.RunOrPause(); // the rest's clock is not paused
        Assert.Equal(MatchStatusEnum.RestTime, partida.MatchStatus);
        // The rest's timeout and then Run start round 2, the golden round.
        servico.Timeout();
        servico.Run();
        Assert.Equal((MatchStatusEnum.Running, 2), (partida.MatchStatus, partida.CurrentRound));

        // Each red gam-jeom gives blue a point: the first leaves the golden round running, and the
        // second reaches two points and ends the match.
        servico.AddRedGamJeom();
        Assert.True(partida.IsRunning);
        servico.AddRedGamJeom();

        Assert.Equal((MatchStatusEnum.Finished, AthleteWinnerEnum.Blue), (partida.MatchStatus, partida.AthleteWinner));
        // The last three log entries must be round winner, match winner and end of match, in that
        // order.
        Assert.Equal(new[] { LogHistoryEnum.RoundWinner, LogHistoryEnum.MatchWinner, LogHistoryEnum.EndMatch },
            partida.MatchLogs.TakeLast(3).Select(l => l.History));
    }

    [Fact]
    public void AJudgesTechniqueOrPunchThatReachesTheGapWinsTheRound()
    {
        // With a gap of 4 and punch points of 4, a single punch confirmed by two judges reaches
        // the gap.
        CurrentMatch partida = NovaPartida(VictoryCriteriaEnum.Rounds, 3, diferenca: 4);
        GlobalRules.GetInstance().PunchPoints = 4;
        using var servico = new MatchByRoundsService(partida, false);
        servico.Run();

        // Blue body 25 gives 2, and two judges with value 1 add 2 more; 4 is the gap, so blue
        // takes the round and the match goes to rest.
        Frame(servico, DeviceEnum.BlueBody, 25);
        Frame(servico, DeviceEnum.Judge1, 1);
        Frame(servico, DeviceEnum.Judge2, 1);
        Assert.Equal((MatchStatusEnum.RestTime, 1), (partida.MatchStatus, partida.BlueRoundsWin));

        servico.Timeout();
        servico.Run();
        // Two judges with value 0 again take blue to the gap of 4, so blue wins a second round and
        // with it the three-round match.
        Frame(servico, DeviceEnum.Judge1, 0);
        Frame(servico, DeviceEnum.Judge2, 0);
        Assert.Equal((MatchStatusEnum.Finished, AthleteWinnerEnum.Blue), (partida.MatchStatus, partida.AthleteWinner));
    }

    [Fact]
    public void RoundsGoToTheOperatorsChoiceOrThePointsOrTheGapAndTwoOfThreeWinTheMatch()
    {
        CurrentMatch partida = NovaPartida(VictoryCriteriaEnum.Rounds, 3, diferenca: 5);
        using var servico = new MatchByRoundsService(partida, false);
        // The finally block resets the static callback even when an assertion fails, so later
        // tests never get red as the operator's choice.
        try
        {
            servico.Run();
            // Blue leads 2 to 0 when the clock runs out, so the round goes to blue on points.
            Frame(servico, DeviceEnum.BlueBody, 25);
            FimDoRound(servico);
            Assert.Equal((MatchStatusEnum.RestTime, 1, 0), (partida.MatchStatus, partida.BlueRoundsWin, partida.RedRoundsWin));

            servico.Timeout();
            servico.Run();
            Frame(servico, DeviceEnum.BlueHead, 25);
            // Blue leads on points, but the callback picks red, so the operator's choice decides
            // the round and the rounds stand at 1 to 1.
            MatchServiceBase.RequestRoundWinner = () => AthleteWinnerEnum.Red;
            FimDoRound(servico);
            Assert.Equal((1, 1), (partida.BlueRoundsWin, partida.RedRoundsWin));

            MatchServiceBase.RequestRoundWinner = null;
            servico.Timeout();
            servico.Run();
            // Red body 2 stays under the gap of 5, so the round keeps running; red head 3 then
            // makes 5, which ends the round and, as red's second round won, the match.
            Frame(servico, DeviceEnum.RedBody, 25);
            Assert.True(partida.IsRunning);
            Frame(servico, DeviceEnum.RedHead, 25);

            Assert.Equal((MatchStatusEnum.Finished, AthleteWinnerEnum.Red, 2), (partida.MatchStatus, partida.AthleteWinner, partida.RedRoundsWin));
        }
        finally
        {
            MatchServiceBase.RequestRoundWinner = null;
        }
    }
}
