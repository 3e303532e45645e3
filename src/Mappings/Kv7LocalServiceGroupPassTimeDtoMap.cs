/*
 * Maps Kv7LocalServiceGroupPassTimeDto to table kv7_local_service_group_pass_time.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7LocalServiceGroupPassTimeDtoMap : EntityTypeConfiguration<Kv7LocalServiceGroupPassTimeDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7LocalServiceGroupPassTimeDto> builder)
    {
        builder.ToTable("kv7_local_service_group_pass_time");
        // A row is identified by owner, level, line, journey, fortify order, stop code and stop
        // order. The key properties are used in the order listed here.
        builder.HasKey(b => new { b.DataOwnerCode, b.LevelCode, b.LinePlanningNumber, b.JourneyNumber, b.FortifyOrderNumber, b.UserStopCode, b.UserStopOrderNumber });
    }
}
