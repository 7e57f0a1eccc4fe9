/*
 * Maps Fight to the Fights table with Entity Framework Core: a generated Id key, a required match
 * number and athlete names with length caps, optional Sigla and LogoAcademia columns for each
 * side, and a database default for IsActive.
 */
using Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Data.Mapping
{
    public class FightMap : IEntityTypeConfiguration<Fight>
    {
        public void Configure(EntityTypeBuilder<Fight> builder)
        {
            builder.ToTable("Fights");

            builder.HasKey(x => x.Id);

            // Because the key is generated when the entity is added, callers should leave Id unset
            // on new fights.
            builder.Property(x => x.Id)
                .ValueGeneratedOnAdd();

            builder.Property(x => x.MatchNumber)
                .IsRequired()
                .HasMaxLength(10);

            builder.Property(x => x.BlueAthleteName)
                .IsRequired()
                .HasMaxLength(100);

            builder.Property(x => x.RedAthleteName)
                .IsRequired()
                .HasMaxLength(100);

            builder.Property(x => x.BlueSigla)
                .HasMaxLength(10);

            builder.Property(x => x.RedSigla)
                .HasMaxLength(10);

            builder.Property(x => x.BlueLogoAcademia);

            builder.Property(x => x.RedLogoAcademia);

            builder.Property(x => x.CreatedAt)
                .IsRequired();

            // EF Core leaves a value equal to the CLR default out of the insert, so an IsActive
            // left at false is filled by the database default of true.
            builder.Property(x => x.IsActive)
                .IsRequired()
                .HasDefaultValue(true);
        }
    }
}
