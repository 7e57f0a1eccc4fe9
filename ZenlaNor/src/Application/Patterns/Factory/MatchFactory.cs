using Domain.Entities;
using Domain.Enums;
using Service;

namespace Application.Patterns.Factory
{
    /// <summary>
    /// Cria o serviço de regras da luta conforme o critério de vitória configurado.
    /// </summary>
    public class MatchFactory
    {
        private readonly CurrentMatch _currentMatch;

        public MatchFactory(CurrentMatch currentMatch)
        {
            _currentMatch = currentMatch;
        }

        public MatchServiceBase CreateMatch(bool isScoreboard)
        {
            return _currentMatch.MatchConfiguration.VictoryCriteria switch
            {
                VictoryCriteriaEnum.Points => new MatchByPointsService(_currentMatch, isScoreboard),
                _ => new MatchByRoundsService(_currentMatch, isScoreboard)
            };
        }
    }
}
