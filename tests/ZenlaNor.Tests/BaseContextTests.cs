/*
 * Round-trips entities through BaseContext and opens a fresh context for each step, so every read
 * comes from the database and not from objects a context already tracks. The first test saves
 * rules together with their match configuration, then checks the fields read back and one column
 * through raw SQL. The second test saves two logs out of time order and checks that they come back
 * sorted by Time and linked to their fight.
 */
using Data;
using Domain.Entities;
using Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace ZenlaNor.Tests;

public class BaseContextTests
{
    [Fact]
    public void RulesAreSavedWithTheirMatchConfigurationAndReadBack()
    {
        var regras = new GlobalRulesModel
        {
            Language = CrossCutting.Settings.LanguageEnum.Spanish,
            HeadPoints = 3,
            BodyPoints = 2,
            JudgesCountToConfirm = 3,
            JoystickConfig = "{}",
            MatchConfiguration = new MatchConfiguration
            {
                DifferentialScore = 12,
                MaxGamJeom = 5,
                Rounds = 3,
                RoundTime = new DateTime().AddMinutes(1).AddSeconds(30),
                GamJeomLateSeconds = 10,
                VictoryCriteria = VictoryCriteriaEnum.Points
            }
        };
        using (var db = new BaseContext())
        {
            db.GlobalRules.Add(regras);
            db.SaveChanges();
        }

        using (var db = new BaseContext())
        {
            // Include loads the configuration with the rules in this new context, which has no
            // tracked copy to fill it from.
            GlobalRulesModel lidas = db.GlobalRules.Include(x => x.MatchConfiguration).Single(x => x.Id == regras.Id);
            Assert.Equal((CrossCutting.Settings.LanguageEnum.Spanish, 3, 3, "{}"), (lidas.Language, lidas.HeadPoints, lidas.JudgesCountToConfirm, lidas.JoystickConfig));
            Assert.Equal((12, 5, 3, VictoryCriteriaEnum.Points), (lidas.MatchConfiguration.DifferentialScore, lidas.MatchConfiguration.MaxGamJeom, lidas.MatchConfiguration.Rounds, lidas.MatchConfiguration.VictoryCriteria));
            // The whole RoundTime value, 1:30 past DateTime's minimum, must come back equal.
            Assert.Equal(regras.MatchConfiguration.RoundTime, lidas.MatchConfiguration.RoundTime);

            // Opened so the raw command below runs on the context's own connection.
            db.Database.OpenConnection();
            using var comando = db.Database.GetDbConnection().CreateCommand();
            comando.CommandText = $"SELECT ROUNDS FROM TBL_MATCH_CONFIGURATION WHERE ID = {lidas.MatchConfigurationId}";
            // Expected as 3L because the provider returns this column as long; a boxed int 3 would
            // not be equal to it.
            Assert.Equal(3L, comando.ExecuteScalar());
        }
    }

    [Fact]
    public void AFightsMatchLogsAreReadBackInTheirOrder()
    {
        var luta = new Fight { MatchNumber = "101", BlueAthleteName = "Azul", RedAthleteName = "Vermelho", CreatedAt = DateTime.Now, IsActive = true };
        using (var db = new BaseContext())
        {
            db.Fights.Add(luta);
            db.SaveChanges();
        }
        DateTime agora = DateTime.Now;
        // Inserted newest first, each in its own context, so the read below shows that the order
        // comes from sorting by Time and not from insertion order.
        foreach (var log in new[]
        {
            new MatchLog { FightId = luta.Id, Time = agora.AddSeconds(1), Round = 1, History = LogHistoryEnum.Hardware, Hit = HitEnum.Body, Athlete = AthleteWinnerEnum.Blue, TotalBluePoints = 2 },
            new MatchLog { FightId = luta.Id, Time = agora, Round = 1, History = LogHistoryEnum.RoundStarted }
        })
        {
            using var db = new BaseContext();
            db.MatchLogs.Add(log);
            db.SaveChanges();
        }

        using (var db = new BaseContext())
        {
            List<MatchLog> logs = db.MatchLogs.Where(l => l.FightId == luta.Id).OrderBy(l => l.Time).ToList();
            Assert.Equal(new[] { LogHistoryEnum.RoundStarted, LogHistoryEnum.Hardware }, logs.Select(l => l.History));
            // After sorting, logs[1] is the Hardware entry; Hit and Athlete are nullable and left
            // unset on the other entry.
            Assert.Equal((HitEnum.Body, AthleteWinnerEnum.Blue, 2), (logs[1].Hit!.Value, logs[1].Athlete!.Value, logs[1].TotalBluePoints));
            // Counts through the fight's navigation, which shows that FightId alone links the logs
            // to the fight.
            Assert.Equal(2, db.Fights.Include(f => f.MatchLogs).Single(f => f.Id == luta.Id).MatchLogs.Count);
        }
    }
}
