/*
 * Maps Kv8DatedPassTimeDto to table kv8_dated_pass_time.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv8DatedPassTimeDtoMap : EntityTypeConfiguration<Kv8DatedPassTimeDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv8DatedPassTimeDto> builder)
    {
        builder.ToTable("kv8_dated_pass_time");
        // This eight-part key resembles the Kv7 pass time key, with OperationDate added and
        // LocalServiceLevelCode in place of LevelCode. The same journey stop therefore gets a
        // separate row for each OperationDate.
        builder.HasKey(b => new { b.DataOwnerCode, b.OperationDate, b.LinePlanningNumber, b.JourneyNumber, b.FortifyOrderNumber, b.UserStopOrderNumber, b.UserStopCode, b.LocalServiceLevelCode });
    }
}
