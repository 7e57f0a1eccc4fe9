/*
 * Decides a points-mode match. VerifyEndRound applies its checks in a fixed order, and the first
 * one that applies ends the match. In a golden round the first side to reach 2 total points wins.
 * Next, reaching the gam-jeom limit loses, and then a lead of DifferentialScore wins in the final
 * rounds. When the last round reaches 0:00, the higher total wins, followed by a cascade of
 * hit-type tie-breakers. WinnerRound forces the clock to 0:00 and runs the same verification. If
 * the match is still unfinished in the last configured round, it clears both sides' scoring and
 * flags a golden round before calling RestTime. Either declaration ends the match outright.
 */
using System;
using Domain.Entities;
using Domain.Enums;
using System.Linq;
using CrossCutting.Settings;

namespace Service
{
    public class MatchByPointsService : MatchServiceBase
    {
        public MatchByPointsService(CurrentMatch currentMatch, bool isScoreboard) : base(currentMatch, isScoreboard) { }

        #region Declare Winner
        /// <summary>
        /// Forcing the clock to 0:00 lets the time-dependent checks in VerifyEndRound apply. If the
        /// match is still unfinished and CurrentRound equals Rounds, the scores are wiped so that
        /// the golden round's first-to-2 check starts from zero. RestTime runs whenever the match
        /// is unfinished, golden round or not.
        /// </summary>
        protected override void WinnerRound()
        {
            _currentMatch.CurrentTime = _currentMatch.CurrentTime.AddMinutes(-_currentMatch.CurrentTime.Minute);
            _currentMatch.CurrentTime = _currentMatch.CurrentTime.AddSeconds(-_currentMatch.CurrentTime.Second);

            VerifyEndRound();


            if (_currentMatch.MatchStatus != MatchStatusEnum.Finished)
            {
                if(_currentMatch.CurrentRound == _currentMatch.MatchConfiguration.Rounds)
                {
                    _currentMatch.IsGoldenRound = true;
                    _currentMatch.BlueHits.Clear();
                    _currentMatch.RedHits.Clear();
                    _currentMatch.BluePoints = 0;
                    _currentMatch.RedPoints = 0;
                    _currentMatch.BlueGamJeom = 0;
                    _currentMatch.RedGamJeom = 0;
                    _currentMatch.OnPropertyChanged(nameof(_currentMatch.TotalBluePoints));
                    _currentMatch.OnPropertyChanged(nameof(_currentMatch.TotalRedPoints));
                    _currentMatch.OnPropertyChanged(nameof(_currentMatch.IsGoldenRound));
                }
                
                RestTime();
            }
        }

        protected override void EndRound() => VerifyEndRound();

        public override void VerifyEndRound()
        {
            if (_isScoreboard)
                return;

            bool blueWin;
            bool redWin;

            // Blue is tested first, so if both totals are 2 or more, Blue wins.
            // blueWinDoubleSeconds actually holds Red's condition.
            if (_currentMatch.IsGoldenRound == true)
            {
                bool blueWinDoubleSeconds = _currentMatch.TotalRedPoints >= 2;
                if (_currentMatch.TotalBluePoints >= 2)
                {
                    DeclareBlueWin();
                    return;
                }
                else if (blueWinDoubleSeconds)
                {
                    DeclareRedWin();
                    return;
                }
            }

            // Each flag is set when that side's own gam-jeom count equals MaxGamJeom, an equality
            // test. The flags are therefore read inverted: redWin, set when Red hit the limit,
            // declares Blue.
            blueWin = _currentMatch.BlueGamJeom == _currentMatch.MatchConfiguration.MaxGamJeom;
            redWin = _currentMatch.RedGamJeom == _currentMatch.MatchConfiguration.MaxGamJeom;

            if (redWin)
            {
                DeclareBlueWin();
                return;
            }
            else if (blueWin)
            {
                DeclareRedWin();
                return;
            }

            // The differential applies throughout the last round, or in the second-to-last round
            // only at 0:00. For example, with DifferentialScore 12, Blue 20 and Red 8, the
            // difference is 12, which is at least 12, so redWin is set and Blue is declared.
            // Outside these cases both flags stay false from the gam-jeom step, since any true
            // flag there already returned.
            if (_currentMatch.CurrentRound == _currentMatch.MatchConfiguration.Rounds || (_currentMatch.CurrentRound == _currentMatch.MatchConfiguration.Rounds-1 && _currentMatch.CurrentTime.Minute == 0 && _currentMatch.CurrentTime.Second == 0))
            {
                blueWin = _currentMatch.TotalRedPoints - _currentMatch.TotalBluePoints >= _currentMatch.MatchConfiguration.DifferentialScore;
                redWin = _currentMatch.TotalBluePoints - _currentMatch.TotalRedPoints >= _currentMatch.MatchConfiguration.DifferentialScore;
            }


            if (redWin)
            {
                DeclareBlueWin();
                return;
            }
            else if (blueWin)
            {
                DeclareRedWin();
                return;
            }

            // At 0:00 in the last round the higher total wins, again with the flag names inverted
            // relative to the side declared.
            if (_currentMatch.CurrentRound == _currentMatch.MatchConfiguration.Rounds && _currentMatch.CurrentTime.Minute == 0 && _currentMatch.CurrentTime.Second == 0)
            {

                redWin = _currentMatch.TotalBluePoints > _currentMatch.TotalRedPoints;
                blueWin = _currentMatch.TotalRedPoints > _currentMatch.TotalBluePoints;

                if (redWin)
                {
                    DeclareBlueWin();
                    return;
                }
                else if (blueWin)
                {
                    DeclareRedWin();
                    return;
                }

                // Tie-breaker cascade: the first category in which the counts differ decides, and
                // each later check is skipped once winner has a value.
                AthleteWinnerEnum? winner = null;

                // Verificar 4 pontos
                var bluePoints4 = _currentMatch.BlueHits.Count(x => x == HitEnum.BodyTech);
                var bluePoints4Tech = _currentMatch.BlueHits.Count(x => x == HitEnum.HeadTech);
                var redPoints4 = _currentMatch.RedHits.Count(x => x == HitEnum.BodyTech);
                var redPoints4Tech = _currentMatch.RedHits.Count(x => x == HitEnum.HeadTech);

                // Considerar técnicas de 4 e 6 pontos
                var blueTotalPoints4 = bluePoints4 * (GlobalRules.GetInstance().BodyPoints + GlobalRules.GetInstance().BodyTechPoints) + bluePoints4Tech * (GlobalRules.GetInstance().HeadPoints + GlobalRules.GetInstance().HeadTechPoints);
                var redTotalPoints4 = redPoints4 * (GlobalRules.GetInstance().BodyPoints + GlobalRules.GetInstance().BodyTechPoints) + redPoints4Tech * (GlobalRules.GetInstance().HeadPoints + GlobalRules.GetInstance().HeadTechPoints);

                if (!winner.HasValue && blueTotalPoints4 != redTotalPoints4)
                {
                    winner = blueTotalPoints4 > redTotalPoints4 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
                }

                // Verificar 5 pontos
                var bluePoints5 = _currentMatch.BlueHits.Count(x => x == HitEnum.Head);
                var redPoints5 = _currentMatch.RedHits.Count(x => x == HitEnum.Head);

                if (!winner.HasValue && bluePoints5 != redPoints5)
                {
                    winner = bluePoints5 > redPoints5 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
                }

                // Verificar 3 pontos
                var bluePoints3 = _currentMatch.BlueHits.Count(x => x == HitEnum.Body);
                var redPoints3 = _currentMatch.RedHits.Count(x => x == HitEnum.Body);

                if (!winner.HasValue && bluePoints3 != redPoints3)
                {
                    winner = bluePoints3 > redPoints3 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
                }

                // Verificar 2 pontos
                var bluePoints2 = _currentMatch.BlueHits.Count(x => x == HitEnum.Punch);
                var redPoints2 = _currentMatch.RedHits.Count(x => x == HitEnum.Punch);

                if (!winner.HasValue && bluePoints2 != redPoints2)
                {
                    winner = bluePoints2 > redPoints2 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
                }

                // Verificar gam jeom
                if (!winner.HasValue && _currentMatch.BlueGamJeom != _currentMatch.RedGamJeom)
                {
                    // The side with more gam-jeom loses, so the side with fewer wins.
                    winner = _currentMatch.BlueGamJeom > _currentMatch.RedGamJeom ? AthleteWinnerEnum.Red : AthleteWinnerEnum.Blue;
                }

                // Verificar 1 ponto
                var bluePoints1 = _currentMatch.BlueHits.Count(x => x == HitEnum.Hit);
                var redPoints1 = _currentMatch.RedHits.Count(x => x == HitEnum.Hit);

                if (!winner.HasValue && bluePoints1 != redPoints1)
                {
                    winner = bluePoints1 > redPoints1 ? AthleteWinnerEnum.Blue : AthleteWinnerEnum.Red;
                }

                // Any decided winner is declared and verification stops. A complete tie falls
                // through to the golden-round handling.
                if (winner.HasValue)
                {
                    if (winner == AthleteWinnerEnum.Blue)
                        DeclareBlueWin();
                    else
                        DeclareRedWin();
                    return;
                }

                // Outside a golden round a full tie declares nothing here, and WinnerRound then
                // sets up the golden round. Inside one, the timer stops, "Tie" is raised and
                // RequestRoundWinner is consulted if present. A null or None answer, or having no
                // subscriber, leads to RestTime.
                if (_currentMatch.IsGoldenRound==true)
                {
                    _timer.Stop();
                    _currentMatch.OnPropertyChanged("Tie");
                    if (RequestRoundWinner != null)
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
                    else
                    {
                        RestTime();
                    }
                }
            }


        }

        /// <summary>
        /// Logs both a round win and a match win, and appends the current round to
        /// BlueRoundsWinList, so any declaration finishes the match. It then stops the timer and
        /// notifies "Status" and BlueRoundsWin.
        /// </summary>
        public override void DeclareBlueWin()
        {
            AddMatchLog(LogHistoryEnum.RoundWinner, null, null, AthleteWinnerEnum.Blue);
            _currentMatch.BlueRoundsWinList.Add(_currentMatch.CurrentRound);
            AddMatchLog(LogHistoryEnum.MatchWinner, null, null, AthleteWinnerEnum.Blue);
            SetWinner(AthleteWinnerEnum.Blue);
            
            _timer.Stop();
            _currentMatch.OnPropertyChanged("Status");
            _currentMatch.OnPropertyChanged(nameof(_currentMatch.BlueRoundsWin));
        }

        /// <summary>
        /// Mirror of DeclareBlueWin for Red.
        /// </summary>
        public override void DeclareRedWin()
        {
            AddMatchLog(LogHistoryEnum.RoundWinner, null, null, AthleteWinnerEnum.Red);
            _currentMatch.RedRoundsWinList.Add(_currentMatch.CurrentRound);
            AddMatchLog(LogHistoryEnum.MatchWinner, null, null, AthleteWinnerEnum.Red);
            SetWinner(AthleteWinnerEnum.Red);

            _timer.Stop();
            _currentMatch.OnPropertyChanged("Status");
            _currentMatch.OnPropertyChanged(nameof(_currentMatch.RedRoundsWin));
        }
        #endregion
    }
}
