/*
 * Opens a SQLite database file in the shared application-data folder and brings its schema up to
 * date the first time any instance is built in the process. The constructor creates the database
 * from the model, probes the Fights table and wipes and rebuilds the file if the probe fails, then
 * adds missing tables and columns and rewrites rule defaults with raw SQL. A static flag and lock
 * make this sequence run once per process, and its order matters: columns are added before the
 * defaults step updates them. Each raw-SQL step swallows its own errors, so one failed step does
 * not stop the others.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Data.Mapping;
using Domain.Entities;

namespace Data
{
    public class BaseContext : DbContext
    {
        /// <summary>
        /// Shared by every instance in the process and set only after the whole sequence returns;
        /// if an exception escapes EnsureCreated or EnsureDeleted, it stays false and the next
        /// construction retries.
        /// </summary>
        private static bool _schemaInitialized = false;
        private static readonly object _schemaLock = new object();
        
        public BaseContext()
        {
            // Garantir schema apenas uma vez para evitar locks de arquivo durante cópias
            if (!_schemaInitialized)
            {
                lock (_schemaLock)
                {
                    // The second check is needed because another thread may have finished the
                    // setup while this one waited for the lock.
                    if (!_schemaInitialized)
                    {
                        // Touching Database here triggers OnConfiguring, so the file path is
                        // resolved before creation. If the file already holds tables, this leaves
                        // the schema as it is, which is why the checks below exist.
                        Database.EnsureCreated();
                        // Runs before the MatchLogs step because that table declares a foreign key
                        // to Fights.
                        EnsureFightsTableExists();
                        EnsureMatchLogsTableExists();
                        EnsureJudgesCountToConfirmColumnExists();
                        EnsureAcademiaLogoColumnsExist();
                        EnsureGamJeomLateColumnsExist();
                        EnsureJoystickConfigColumnExists();
                        // Must follow EnsureGamJeomLateColumnsExist, since it updates
                        // GamJeomLateSeconds; without the column, its third update fails.
                        EnsureNovasRegrasDefaultsExist();
                        _schemaInitialized = true;
                    }
                }
            }
        }

        private void EnsureFightsTableExists()
        {
            // Se o arquivo já tem outra tabela (ex: TBL_GLOBAL_RULES), ainda assim tentamos garantir Fights.
            try
            {
                // A cheap query used only as a probe: it throws if the Fights table or a mapped
                // column is missing from the file.
                Fights.Count();
            }
            catch (Exception ex) when (IsSchemaRelatedException(ex))
            {
                // Apaga e recria para aplicar schema atual quando o arquivo está desatualizado
                Database.EnsureDeleted();
                Database.EnsureCreated();
            }
        }

        /// <summary>
        /// Decides whether a probe failure means an outdated file. Any InvalidOperationException
        /// counts regardless of text; otherwise the outer and inner messages are joined and
        /// lowercased, so "SQLite Error 1: 'no such table: Fights'." matches on "no such table".
        /// Any other exception propagates out of the constructor.
        /// </summary>
        private static bool IsSchemaRelatedException(Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            var text = (ex.Message + " " + (ex.InnerException?.Message ?? string.Empty)).ToLowerInvariant();

            return ex is InvalidOperationException ||
                   text.Contains("no such table") ||
                   text.Contains("no such column");
        }

        private void EnsureMatchLogsTableExists()
        {
            try
            {
                var connection = Database.GetDbConnection();
                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();
                using var command = connection.CreateCommand();
                // Both statements use IF NOT EXISTS, so running this on every first construction
                // is harmless when the table and index are already there.
                command.CommandText = @"
                CREATE TABLE IF NOT EXISTS MatchLogs (
                    Id INTEGER PRIMARY KEY AUTOINCREMENT,
                    FightId INTEGER NOT NULL,
                    Time TEXT NOT NULL,
                    Round INTEGER NOT NULL,
                    RoundTime TEXT NOT NULL,
                    Device INTEGER NULL,
                    Hit INTEGER NULL,
                    History INTEGER NOT NULL,
                    Athlete INTEGER NULL,
                    TotalBluePoints INTEGER NOT NULL,
                    TotalRedPoints INTEGER NOT NULL,
                    PointsAdded INTEGER NOT NULL,
                    FOREIGN KEY(FightId) REFERENCES Fights(Id) ON DELETE CASCADE
                );
                CREATE INDEX IF NOT EXISTS IX_MatchLogs_FightId ON MatchLogs(FightId);
            ";
                command.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Ignora erro se tabela já for criada
            }
        }

        private void EnsureJudgesCountToConfirmColumnExists()
        {
            try
            {
                var connection = Database.GetDbConnection();
                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();

                using var command = connection.CreateCommand();
                command.CommandText = "PRAGMA table_info(TBL_GLOBAL_RULES)";
                // Scans the column list of the table; an absent table yields no rows, so hasColumn
                // stays false and the ALTER that follows throws and is swallowed.
                using var reader = command.ExecuteReader();
                bool hasColumn = false;
                while (reader.Read())
                {
                    // O nome da coluna é o segundo campo (índice 1)
                    var columnName = reader.GetString(1);
                    if (columnName == "JUDGES_COUNT_REQUIRED")
                        hasColumn = true;
                }
                // The reader is closed before another command runs on the same connection, so the
                // ALTER or UPDATE is not blocked by the still-open query.
                reader.Close();

                if (!hasColumn)
                {
                    // Adiciona a coluna se não existir
                    using var alterCmd = connection.CreateCommand();
                    // SQLite fills existing rows with the DEFAULT, so every current row reads 2
                    // after this.
                    alterCmd.CommandText = "ALTER TABLE TBL_GLOBAL_RULES ADD COLUMN JUDGES_COUNT_REQUIRED INTEGER DEFAULT 2";
                    alterCmd.ExecuteNonQuery();
                }
                else
                {
                    // Se já existe, garante valor padrão 2 para registros vazios
                    using var updateCmd = connection.CreateCommand();
                    // Runs on every process start, so a stored value of 0 is reset to 2 each time;
                    // any other value is kept.
                    updateCmd.CommandText = "UPDATE TBL_GLOBAL_RULES SET JUDGES_COUNT_REQUIRED = 2 WHERE JUDGES_COUNT_REQUIRED IS NULL OR JUDGES_COUNT_REQUIRED = 0";
                    updateCmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                // Ignora erro se coluna já existe
            }
        }

        private void EnsureJoystickConfigColumnExists()
        {
            // No default is given, so existing rows read NULL in the new column.
            TryAddColumn("TBL_GLOBAL_RULES", "JOYSTICK_CONFIG", "TEXT");
        }

        private void EnsureGamJeomLateColumnsExist()
        {
            // Both table names are attempted; whichever does not exist makes its ALTER fail and be
            // ignored by TryAddColumn.
            TryAddColumn("MatchConfiguration", "GamJeomLateSeconds", "INTEGER DEFAULT 0");
            TryAddColumn("MatchConfiguration", "GamJeomLatePoints", "INTEGER DEFAULT 2");
            TryAddColumn("TBL_MATCH_CONFIGURATION", "GamJeomLateSeconds", "INTEGER DEFAULT 0");
            TryAddColumn("TBL_MATCH_CONFIGURATION", "GamJeomLatePoints", "INTEGER DEFAULT 2");
        }

        /// <summary>
        /// Adds a column by building the ALTER statement from the three arguments as given, so
        /// callers must pass fixed identifiers and a valid SQLite type clause. Every failure, such
        /// as a duplicate column or a missing table, is discarded, so it is safe to call on each
        /// start.
        /// </summary>
        private void TryAddColumn(string table, string column, string definition)
        {
            try
            {
                var connection = Database.GetDbConnection();
                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();

                using var cmd = connection.CreateCommand();
                cmd.CommandText = $"ALTER TABLE {table} ADD COLUMN {column} {definition}";
                cmd.ExecuteNonQuery();
            }
            catch
            {
                // Coluna pode já existir ou tabela ausente — ignoramos silenciosamente.
            }
        }

        private void EnsureAcademiaLogoColumnsExist()
        {
            try
            {
                var connection = Database.GetDbConnection();
                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();

                using var command = connection.CreateCommand();
                command.CommandText = "PRAGMA table_info(Fights)";
                using var reader = command.ExecuteReader();
                bool hasBlueLogo = false;
                bool hasRedLogo = false;
                while (reader.Read())
                {
                    var columnName = reader.GetString(1);
                    if (columnName == "BlueLogoAcademia") hasBlueLogo = true;
                    if (columnName == "RedLogoAcademia") hasRedLogo = true;
                }
                reader.Close();

                // Each logo column is checked and added separately, so a file that has only one of
                // them gets just the other.
                if (!hasBlueLogo)
                {
                    using var alterCmd = connection.CreateCommand();
                    alterCmd.CommandText = "ALTER TABLE Fights ADD COLUMN BlueLogoAcademia BLOB";
                    alterCmd.ExecuteNonQuery();
                }

                if (!hasRedLogo)
                {
                    using var alterCmd2 = connection.CreateCommand();
                    alterCmd2.CommandText = "ALTER TABLE Fights ADD COLUMN RedLogoAcademia BLOB";
                    alterCmd2.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                // Ignora caso tabela Fights ainda nao exista
            }
        }

        /// <summary>
        /// The three updates share one try block in order: if the first fails, for example because
        /// TBL_GLOBAL_RULES is absent, the second and third are skipped too.
        /// </summary>
        private void EnsureNovasRegrasDefaultsExist()
        {
            try
            {
                var connection = Database.GetDbConnection();
                if (connection.State != System.Data.ConnectionState.Open)
                    connection.Open();

                using var cmd1 = connection.CreateCommand();
                // Raises 1 or 2 to 3; NULL compares as unknown in SQLite, so NULL rows are left
                // unchanged.
                cmd1.CommandText = "UPDATE TBL_GLOBAL_RULES SET HEAD_POINTS = 3 WHERE HEAD_POINTS < 3";
                cmd1.ExecuteNonQuery();

                using var cmd2 = connection.CreateCommand();
                cmd2.CommandText = "UPDATE TBL_MATCH_CONFIGURATION SET DIFFERENTIAL_SCORE = 15 WHERE DIFFERENTIAL_SCORE = 0 OR DIFFERENTIAL_SCORE IS NULL";
                cmd2.ExecuteNonQuery();

                using var cmd3 = connection.CreateCommand();
                // Combined with the DEFAULT 0 added earlier, a newly added column goes 0 to 10 on
                // the same start; any row later saved as 0 becomes 10 again at the next process
                // start.
                cmd3.CommandText = "UPDATE TBL_MATCH_CONFIGURATION SET GamJeomLateSeconds = 10 WHERE GamJeomLateSeconds = 0";
                cmd3.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
        }
        
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Only applies when no provider was supplied through options; otherwise the external
            // configuration is kept.
            if (!optionsBuilder.IsConfigured)
            {
                // Garante que o diretório existe
                var appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                var zenlaNorPath = Path.Combine(appData, "ZenlaNor");

                // The folder must exist before SQLite opens the file, since SQLite creates a
                // missing file but not missing directories.
                if (!Directory.Exists(zenlaNorPath))
                {
                    Directory.CreateDirectory(zenlaNorPath);
                }

                var dbPath = Path.Combine(zenlaNorPath, "Database.db");
                optionsBuilder.UseSqlite($"Data Source={dbPath};");
            }
        }
        
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Each entity's table and column mapping comes from its map class's Configure method;
            // the raw SQL above has to use the same table and column names.
            modelBuilder.Entity<GlobalRulesModel>(new GlobalRulesModelMap().Configure);
            modelBuilder.Entity<MatchConfiguration>(new MatchConfigurationMap().Configure);
            modelBuilder.Entity<Fight>(new FightMap().Configure);
            modelBuilder.Entity<MatchLog>(new MatchLogMap().Configure);
        }

        /// <summary>
        /// The null-forgiving initializer only silences nullability warnings; DbContext assigns
        /// these sets when it is constructed.
        /// </summary>
        public DbSet<GlobalRulesModel> GlobalRules { get; set; } = null!;
        public DbSet<Fight> Fights { get; set; } = null!;
        public DbSet<MatchLog> MatchLogs { get; set; } = null!;
    }
}
