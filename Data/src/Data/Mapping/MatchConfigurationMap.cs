/*
 * Maps MatchConfiguration to TBL_MATCH_CONFIGURATION, naming most columns explicitly in upper case
 * and giving the two GamJeomLate values database defaults; GlobalRulesModelMap refers to rows here
 * through its ID_MATCH_CONFIGURATION foreign key.
 */
using Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Data.Mapping
{
    public class MatchConfigurationMap : IEntityTypeConfiguration<MatchConfiguration>
    {
        public void Configure(EntityTypeBuilder<MatchConfiguration> builder)
        {
            builder.ToTable("TBL_MATCH_CONFIGURATION");

            builder.HasKey(e => e.Id);

            builder.Property(e => e.Id)
                .HasColumnName("ID")
                .ValueGeneratedOnAdd()
                .IsRequired();

            builder.Property(e => e.DifferentialScore)
                .HasColumnName("DIFFERENTIAL_SCORE");

            builder.Property(e => e.MaxGamJeom)
                .HasColumnName("MAX_GAMJEOM");

            // Without HasColumnName this column and the next are named after their properties,
            // unlike the upper-case columns around them.
            builder.Property(e => e.GamJeomLateSeconds)
                .HasDefaultValue(0);

            // A database default only applies when EF Core leaves the column out of the insert,
            // which it does when the value equals its CLR default; for a numeric property, an
            // unset 0 here would be stored as 2.
            builder.Property(e => e.GamJeomLatePoints)
                .HasDefaultValue(2);

            builder.Property(e => e.Rounds)
                .HasColumnName("ROUNDS");

            builder.Property(e => e.RoundTime)
                .HasColumnName("ROUND_TIME");

            builder.Property(e => e.KyeShiTime)
                .HasColumnName("KYESHI_TIME");

            builder.Property(e => e.RestTime)
                .HasColumnName("REST_TIME");

            builder.Property(e => e.GoldenRoundTime)
                .HasColumnName("GOLDENROUND_TIME");

            builder.Property(e => e.BodyLevel)
                .HasColumnName("BODY_LEVEL");

            builder.Property(e => e.HeadLevel)
                .HasColumnName("HEAD_LEVEL");

            builder.Property(e => e.VictoryCriteria)
                .HasColumnName("VICTORY_CRITERIA");
        }
    }
}
