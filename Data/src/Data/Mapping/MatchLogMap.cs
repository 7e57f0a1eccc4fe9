/*
 * Maps MatchLog to the MatchLogs table, requiring every recorded field and tying each row to one
 * Fight whose MatchLogs collection lists it.
 */
using Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Data.Mapping
{
    public class MatchLogMap : IEntityTypeConfiguration<MatchLog>
    {
        public void Configure(EntityTypeBuilder<MatchLog> builder)
        {
            builder.ToTable("MatchLogs");

            builder.HasKey(x => x.Id);
            builder.Property(x => x.Id).ValueGeneratedOnAdd();

            // FightId is required, so a log row cannot be saved without a fight.
            builder.Property(x => x.FightId).IsRequired();
            builder.Property(x => x.Time).IsRequired();
            builder.Property(x => x.Round).IsRequired();
            builder.Property(x => x.RoundTime).IsRequired();
            builder.Property(x => x.TotalBluePoints).IsRequired();
            builder.Property(x => x.TotalRedPoints).IsRequired();
            builder.Property(x => x.PointsAdded).IsRequired();

            // Cascade delete means removing a Fight also removes all of its MatchLogs rows, so no
            // log outlives its fight.
            builder.HasOne(x => x.Fight)
                .WithMany(f => f.MatchLogs)
                .HasForeignKey(x => x.FightId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
