/*
 * Runs a match decided by rounds, where a side must win a majority of the configured rounds.
 * GetWinning ranks the two sides by total points and then by a hit-type cascade. VerifyEndRound
 * publishes the current leader on every call, scoreboard instances included. It then ends the
 * round early when a side reaches the differential lead or the opponent reaches the gam-jeom
 * limit. WinnerRound decides the round when it ends, deferring to RequestRoundWinner when that has
 * a subscriber. Each round win either finishes the match or calls RestTime.
 */
using System.Linq;
using Domain.Entities;
using Domain.Enums;

namespace Service
{
    public class MatchByRoundsService : MatchServiceBase
    {
        public MatchByRoundsService(CurrentMatch currentMatch, bool isScoreboard) : base(currentMatch, isScoreboard) { }

        #region Declare Winner

        /// <summary>
        /// Returns null only when the totals, every hit-category count and the gam-jeom counts are
        /// all equal. The 4-point step adds BodyTech and HeadTech counts without weights. For
        /// example, Blue with 2 BodyTech against Red with 1 HeadTech compares 2 against 1, and Blue
        /// leads.
        /// </summary>
        private AthleteWinnerEnum? GetWinning()
        {
            AthleteWinnerEnum? winner = null;

            // Totals decide first; every later category is consulted only while winner is still
            // null.
            if (_currentMatch.TotalBluePoints != _currentMatch.TotalRedPoints)
                winner = _currentMatch.TotalBluePoints > _currentMatch.TotalRedPoints ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;

            var bluePoints4 = _currentMatch.BlueHits.Count(x => x == HitEnum.BodyTech);
            var bluePoints4Tech = _currentMatch.BlueHits.Count(x => x == HitEnum.HeadTech);
            var redPoints4 = _currentMatch.RedHits.Count(x => x == HitEnum.BodyTech);
            var redPoints4Tech = _currentMatch.RedHits.Count(x => x == HitEnum.HeadTech);

            // Somar técnicas de 4 e 6 pontos
            var blueTotalPoints4 = bluePoints4 + bluePoints4Tech;
            var redTotalPoints4 = redPoints4 + redPoints4Tech;

            if (!winner.HasValue && blueTotalPoints4 != redTotalPoints4)
            {
                winner = blueTotalPoints4 > redTotalPoints4 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
            }

            var bluePoints5 = _currentMatch.BlueHits.Where(x => x == HitEnum.Head).Count();
            var redPoints5 = _currentMatch.RedHits.Where(x => x == HitEnum.Head).Count();

            if (!winner.HasValue && bluePoints5 != redPoints5)
            {
                winner = bluePoints5 > redPoints5 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
            }

            var bluePoints3 = _currentMatch.BlueHits.Where(x => x == HitEnum.Body).Count();
            var redPoints3 = _currentMatch.RedHits.Where(x => x == HitEnum.Body).Count();

            if (!winner.HasValue && bluePoints3 != redPoints3)
            {
                winner = bluePoints3 > redPoints3 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
            }

            var bluePoints2 = _currentMatch.BlueHits.Where(x => x == HitEnum.Punch).Count();
            var redPoints2 = _currentMatch.RedHits.Where(x => x == HitEnum.Punch).Count();

            if (!winner.HasValue && bluePoints2 != redPoints2)
            {
                winner = bluePoints2 > redPoints2 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
            }

            // More gam-jeom loses, so the side with fewer is ranked ahead.
            if (!winner.HasValue && _currentMatch.BlueGamJeom != _currentMatch.RedGamJeom)
                winner = _currentMatch.BlueGamJeom > _currentMatch.RedGamJeom ? AthleteWinnerEnum.Red : AthleteWinnerEnum.Blue;

            var bluePoints1 = _currentMatch.BlueHits.Where(x => x == HitEnum.Hit).Count();
            var redPoints1 = _currentMatch.RedHits.Where(x => x == HitEnum.Hit).Count();

            if (!winner.HasValue && bluePoints1 != redPoints1)
            {
                winner = bluePoints1 > redPoints1 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
            }

            return winner;
        }

        /// <summary>
        /// With no subscriber, GetWinning decides the round and a null result calls RestTime. With
        /// a subscriber, GetWinning's result is computed but unused. The answer from
        /// SolicitarVencedorRound alone decides, and a null or None answer calls RestTime.
        /// </summary>
        protected override void WinnerRound()
        {
            AthleteWinnerEnum? winner = GetWinning();

            if (RequestRoundWinner is null)
            {
                if (winner == AthleteWinnerEnum.Blue)
                    DeclareBlueWin();
                else if (winner == AthleteWinnerEnum.Red)
                    DeclareRedWin();
                else
                    RestTime();
            }
            else
            {
                AthleteWinnerEnum? draw = SolicitarVencedorRound();

                if (draw.HasValue && draw.Value != AthleteWinnerEnum.None)
                {
                    if (draw == AthleteWinnerEnum.Blue)
                        DeclareBlueWin();
                    else if (draw == AthleteWinnerEnum.Red)
                        DeclareRedWin();
                }
                else
                {
                    RestTime();
                }
            }

        }

        /// <summary>
        /// Round expiry triggers nothing in this mode; round decisions come from WinnerRound and
        /// VerifyEndRound.
        /// </summary>
        protected override void EndRound() { }

        /// <summary>
        /// The leader is updated before the scoreboard return, so scoreboard instances still show
        /// who is ahead, or None on a full tie.
        /// </summary>
        public override void VerifyEndRound()
        {
            _currentMatch.AthleteWinning = GetWinning() ?? AthleteWinnerEnum.None;
            _currentMatch.OnPropertyChanged("Winning");

            if (_isScoreboard)
                return;

            // Either a lead of at least DifferentialScore or the opponent's gam-jeom equalling
            // MaxGamJeom wins the round early. Blue is checked first when both conditions hold.
            bool redWin = _currentMatch.TotalRedPoints - _currentMatch.TotalBluePoints >= _currentMatch.MatchConfiguration.DifferentialScore || _currentMatch.BlueGamJeom == _currentMatch.MatchConfiguration.MaxGamJeom;
            bool blueWin = _currentMatch.TotalBluePoints - _currentMatch.TotalRedPoints >= _currentMatch.MatchConfiguration.DifferentialScore || _currentMatch.RedGamJeom == _currentMatch.MatchConfiguration.MaxGamJeom;

            if (blueWin)
                DeclareBlueWin();
            else if (redWin)
                DeclareRedWin();
        }

        /// <summary>
        /// With integer division, roundsToWin is Rounds/2 + 1: 3 rounds need 2 wins and 4 rounds
        /// need 3. The check happens after the current round has been appended to
        /// BlueRoundsWinList. If the threshold is not reached, RestTime is called and the match
        /// continues.
        /// </summary>
        public override void DeclareBlueWin()
        {
            AddMatchLog(LogHistoryEnum.RoundWinner, null, null, AthleteWinnerEnum.Blue);
            _currentMatch.BlueRoundsWinList.Add(_currentMatch.CurrentRound);

            int roundsToWin = (_currentMatch.MatchConfiguration.Rounds / 2) + 1;

            if (_currentMatch.BlueRoundsWin >= roundsToWin)
            {
                AddMatchLog(LogHistoryEnum.MatchWinner, null, null, AthleteWinnerEnum.Blue);
                SetWinner(AthleteWinnerEnum.Blue);
                _timer.Stop();
            }
            else
            {
                RestTime();
            }

            _currentMatch.OnPropertyChanged("Status");
            _currentMatch.OnPropertyChanged(nameof(_currentMatch.BlueRoundsWin));
        }

        /// <summary>
        /// Mirror of DeclareBlueWin for Red: records the round, then either finishes the match or
        /// calls RestTime.
        /// </summary>
        public override void DeclareRedWin()
        {
            AddMatchLog(LogHistoryEnum.RoundWinner, null, null, AthleteWinnerEnum.Red);
            _currentMatch.RedRoundsWinList.Add(_currentMatch.CurrentRound);

            int roundsToWin = (_currentMatch.MatchConfiguration.Rounds / 2) + 1;

            if (_currentMatch.RedRoundsWin >= roundsToWin)
            {
                AddMatchLog(LogHistoryEnum.MatchWinner, null, null, AthleteWinnerEnum.Red);
                SetWinner(AthleteWinnerEnum.Red);
                _timer.Stop();
            }
            else
            {
                RestTime();
            }

            _currentMatch.OnPropertyChanged("Status");
            _currentMatch.OnPropertyChanged(nameof(_currentMatch.RedRoundsWin));
        }
        #endregion
    }
}
