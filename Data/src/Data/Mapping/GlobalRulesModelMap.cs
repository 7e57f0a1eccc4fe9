/*
 * Maps GlobalRulesModel to TBL_GLOBAL_RULES, giving each property an explicit upper-case column
 * name and linking each row to one MatchConfiguration through ID_MATCH_CONFIGURATION. Only the key
 * has constraints set here, so the other columns take their type and nullability from their CLR
 * property types.
 */
using Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Data.Mapping
{
    public class GlobalRulesModelMap : IEntityTypeConfiguration<GlobalRulesModel>
    {
        public void Configure(EntityTypeBuilder<GlobalRulesModel> builder)
        {
            builder.ToTable("TBL_GLOBAL_RULES");

            builder.HasKey(e => e.Id);

            builder.Property(e => e.Id)
                .HasColumnName("ID")
                .ValueGeneratedOnAdd()
                .IsRequired();

            builder.Property(e => e.Language)
                .HasColumnName("LANGUAGE");

            builder.Property(e => e.Logo)
                .HasColumnName("LOGO");

            builder.Property(e => e.OldVersion)
                .HasColumnName("OLD_VERSION");

            builder.Property(e => e.HeadPoints)
                .HasColumnName("HEAD_POINTS");

            builder.Property(e => e.HeadTechPoints)
                .HasColumnName("HEAD_TECH_POINTS");

            builder.Property(e => e.BodyPoints)
                .HasColumnName("BODY_POINTS");

            builder.Property(e => e.BodyTechPoints)
                .HasColumnName("BODY_TECH_POINTS");

            builder.Property(e => e.PunchPoints)
                .HasColumnName("PUNCH_POINTS");

            // The column name JUDGES_COUNT_REQUIRED differs from the property name, so raw SQL and
            // migrations must use the column name.
            builder.Property(e => e.JudgesCountToConfirm)
                .HasColumnName("JUDGES_COUNT_REQUIRED");
            
            builder.Property(e => e.JoystickConfig)
                .HasColumnName("JOYSTICK_CONFIG");

            builder.Property(e => e.MatchConfigurationId)
                .HasColumnName("ID_MATCH_CONFIGURATION");

            // WithMany() with no argument declares a one-to-many relationship with no inverse
            // collection on MatchConfiguration, so many rules rows can share one configuration
            // while only this side can navigate to it.
            builder.HasOne(x => x.MatchConfiguration)
                .WithMany()
                .HasForeignKey(x => x.MatchConfigurationId);
        }
    }
}
