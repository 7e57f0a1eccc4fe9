/*
 * Checks CurrentMatch's derived totals and clock text, and checks that Clone gives a copy whose
 * lists and status are kept apart from the source.
 */
using Domain.Entities;
using Domain.Enums;

namespace ZenlaNor.Tests;

public class CurrentMatchTests
{
    private static CurrentMatch NovaPartida() => new(new MatchConfiguration { RoundTime = new DateTime().AddMinutes(1).AddSeconds(30) });

    [Fact]
    public void GamJeomsScoreForTheOpponentAndTheClockShowsHundredthsUnderTenSeconds()
    {
        CurrentMatch partida = NovaPartida();
        (partida.BluePoints, partida.RedPoints, partida.BlueGamJeom, partida.RedGamJeom) = (5, 3, 1, 2);

        // Each gam-jeom adds one point to the opponent: blue 5 + red's 2 = 7, and red 3 + blue's 1
        // = 4.
        Assert.Equal((7, 4), (partida.TotalBluePoints, partida.TotalRedPoints));
        // A new match shows the configured round time of 1:30.
        Assert.Equal("1:30", partida.CurrentRoundTimeString);
        partida.CurrentTime = new DateTime().AddSeconds(9).AddMilliseconds(450);
        // Under ten seconds the text shows seconds and hundredths, so 9.45 s reads 9:45.
        Assert.Equal("9:45", partida.CurrentRoundTimeString);
    }

    [Fact]
    public void AScoreboardCopyDoesNotTouchTheMatchItCameFrom()
    {
        CurrentMatch partida = NovaPartida();
        partida.BlueHits.Add(HitEnum.Body);

        // Adding to the copy's lists must leave the original's lists unchanged, so Clone must not
        // share them.
        var copia = (CurrentMatch)partida.Clone();
        copia.BlueHits.Add(HitEnum.Head);
        copia.BlueRoundsWinList.Add(1);
        copia.MatchStatus = MatchStatusEnum.Paused;

        Assert.Equal(new[] { HitEnum.Body }, partida.BlueHits);
        Assert.Empty(partida.BlueRoundsWinList);
        Assert.Equal(MatchStatusEnum.NotInitialized, partida.MatchStatus);
    }
}
