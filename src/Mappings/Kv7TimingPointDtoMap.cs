/*
 * Maps Kv7TimingPointDto to table kv7_timing_point.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7TimingPointDtoMap : EntityTypeConfiguration<Kv7TimingPointDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7TimingPointDto> builder)
    {
        builder.ToTable("kv7_timing_point");
        // The key is owner and Code; StopAreaCode stays an ordinary column with no foreign key
        // configured in this mapping.
        builder.HasKey(b => new { b.DataOwnerCode, b.Code });
    }
}
