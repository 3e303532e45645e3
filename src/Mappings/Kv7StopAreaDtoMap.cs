/*
 * Maps Kv7StopAreaDto to table kv7_stop_area.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7StopAreaDtoMap : EntityTypeConfiguration<Kv7StopAreaDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7StopAreaDto> builder)
    {
        builder.ToTable("kv7_stop_area");
        // The key is owner and Code, the same pair Kv7TimingPointDtoMap uses for timing points,
        // though no relationship between the two is set here.
        builder.HasKey(b => new { b.DataOwnerCode, b.Code });
    }
}
