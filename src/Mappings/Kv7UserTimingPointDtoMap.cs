/*
 * Maps Kv7UserTimingPointDto to table kv7_user_timing_point.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7UserTimingPointDtoMap : EntityTypeConfiguration<Kv7UserTimingPointDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7UserTimingPointDto> builder)
    {
        builder.ToTable("kv7_user_timing_point");
        // The timing point owner and code are left out of the key, so a second link for the same
        // owner and UserStopCode conflicts with the first.
        builder.HasKey(b => new { b.DataOwnerCode, b.UserStopCode });
    }
}
