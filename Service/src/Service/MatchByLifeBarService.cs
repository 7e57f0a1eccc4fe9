/*
 * Runs a life-bar match in which each side starts with MaxLife and loses life as the opponent
 * scores. Each life value is clamped at zero, copied into the shared CurrentMatch and announced
 * through that object's PropertyChanged. The service listens to the same PropertyChanged event, so
 * a total-points notification from the match makes it recompute the opposing side's life.
 * VerifyEndRound names a winner when one side's life reaches zero, or when the clock reads zero
 * minutes and zero seconds, by comparing the remaining lives. A tie goes to DeclareDraw, which can
 * defer to RequestRoundWinner. Scoreboard instances never declare results.
 */
using System.ComponentModel;
using Domain.Entities;
using Domain.Enums;

namespace Service
{
    public class MatchByLifeBarService : MatchServiceBase
    {
        /// <summary>
        /// This starting value is replaced in the constructor by MaxLife.
        /// </summary>
        private int _blueLifePoints = 100;
        public int BlueLifePoints
        {
            get => _blueLifePoints;
            // Negative values are stored as 0, so MaxLife 100 minus 120 points shows 0 rather than
            // -20. The clamped value is then mirrored into _currentMatch, and the notification is
            // raised there so that listeners on the match see it.
            private set
            {
                _blueLifePoints = value;
                if (_blueLifePoints < 0)
                    _blueLifePoints = 0;

                _currentMatch.BlueLifePoints = _blueLifePoints;
                _currentMatch.OnPropertyChanged(nameof(BlueLifePoints));
            }
        }

        private int _redLifePoints = 100;
        public int RedLifePoints
        {
            get => _redLifePoints;
            // Mirrors BlueLifePoints: clamps at zero, then copies and notifies through
            // _currentMatch.
            private set
            {
                _redLifePoints = value;
                if (_redLifePoints < 0)
                    _redLifePoints = 0;

                _currentMatch.RedLifePoints = _redLifePoints;
                _currentMatch.OnPropertyChanged(nameof(RedLifePoints));
            }
        }


        /// <summary>
        /// Both lives are set before the handler is attached, so these first notifications never
        /// reach OnMatchPropertyChanged.
        /// </summary>
        public MatchByLifeBarService(CurrentMatch currentMatch, bool isScoreboard) : base(currentMatch, isScoreboard)
        {
            BlueLifePoints = currentMatch.MaxLife;
            RedLifePoints = currentMatch.MaxLife;

            SubscribeToPointEvents();
        }

        private void SubscribeToPointEvents()
        {
            _currentMatch.PropertyChanged += OnMatchPropertyChanged;
        }

        /// <summary>
        /// Only the two total-points names are handled, so life notifications raised by the setters
        /// fall through. Points scored by one side reduce the other side's life, computed from
        /// BluePoints or RedPoints rather than the totals. For example, MaxLife 100 and BluePoints
        /// 30 give RedLifePoints 70.
        /// </summary>
        private void OnMatchPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(_currentMatch.TotalBluePoints):
                    RedLifePoints = _currentMatch.MaxLife - _currentMatch.BluePoints;
                    _currentMatch.OnPropertyChanged(nameof(RedLifePoints));
                    break;

                case nameof(_currentMatch.TotalRedPoints):
                    BlueLifePoints = _currentMatch.MaxLife - _currentMatch.RedPoints;
                    _currentMatch.OnPropertyChanged(nameof(BlueLifePoints));
                    break;
            }
        }

        /// <summary>
        /// Subtracting the current minute and second sets the clock to 0:00, for example 1:25
        /// becomes 0:00. This makes VerifyEndRound reach its time-expired branch and compare lives.
        /// </summary>
        protected override void WinnerRound()
        {
            _currentMatch.CurrentTime = _currentMatch.CurrentTime.AddMinutes(-_currentMatch.CurrentTime.Minute);
            _currentMatch.CurrentTime = _currentMatch.CurrentTime.AddSeconds(-_currentMatch.CurrentTime.Second);
            VerifyEndRound();
        }

        protected override void EndRound() => VerifyEndRound();

        /// <summary>
        /// Blue's depletion is checked first, so if both lives are 0, Red wins. Lives are compared
        /// only when neither side is depleted and the clock reads 0:00.
        /// </summary>
        public override void VerifyEndRound()
        {
            if (_isScoreboard)
                return;

            if (BlueLifePoints <= 0)
                DeclareRedWin();
            else if (RedLifePoints <= 0)
                DeclareBlueWin();
            else if (_currentMatch.CurrentTime.Minute == 0 && _currentMatch.CurrentTime.Second == 0)
            {
                if (BlueLifePoints > RedLifePoints)
                    DeclareBlueWin();
                else if (RedLifePoints > BlueLifePoints)
                    DeclareRedWin();
                else
                    DeclareDraw();
            }
        }

        /// <summary>
        /// Stops the timer and raises "Empate". A Blue or Red answer from SolicitarVencedorRound
        /// declares that side. A null or None answer calls RestTime, and so does having no
        /// RequestRoundWinner subscriber.
        /// </summary>
        private void DeclareDraw()
        {
            _timer.Stop();
            _currentMatch.OnPropertyChanged("Empate");
            if (RequestRoundWinner != null)
            {
                AthleteWinnerEnum? winner = SolicitarVencedorRound();

                if (winner.HasValue && winner.Value != AthleteWinnerEnum.None)
                {
                    if (winner == AthleteWinnerEnum.Blue)
                        DeclareBlueWin();
                    else if (winner == AthleteWinnerEnum.Red)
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

        /// <summary>
        /// Any single declaration ends the match: it logs the match winner, sets the winner, stops
        /// the timer and notifies AthleteWinner. No round tally is kept in this mode.
        /// </summary>
        public override void DeclareBlueWin()
        {
            AddMatchLog(LogHistoryEnum.MatchWinner, null, null, AthleteWinnerEnum.Blue);
            SetWinner(AthleteWinnerEnum.Blue);

            _timer.Stop();
            _currentMatch.OnPropertyChanged(nameof(_currentMatch.AthleteWinner));
        }

        public override void DeclareRedWin()
        {
            AddMatchLog(LogHistoryEnum.MatchWinner, null, null, AthleteWinnerEnum.Red);
            SetWinner(AthleteWinnerEnum.Red);

            _timer.Stop();
            _currentMatch.OnPropertyChanged(nameof(_currentMatch.AthleteWinner));
        }
    }
}
