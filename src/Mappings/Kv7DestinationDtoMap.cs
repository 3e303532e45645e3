/*
 * Maps Kv7DestinationDto to table kv7_destination.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7DestinationDtoMap : EntityTypeConfiguration<Kv7DestinationDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7DestinationDto> builder)
    {
        builder.ToTable("kv7_destination");
        // The key is owner and Code together, so the same destination Code may appear once per
        // data owner.
        builder.HasKey(b => new { b.DataOwnerCode, b.Code });
    }
}
