/*
 * Maps Kv7DataOwnerDto to table kv7_data_owner.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7DataOwnerDtoMap : EntityTypeConfiguration<Kv7DataOwnerDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7DataOwnerDto> builder)
    {
        builder.ToTable("kv7_data_owner");
        // Code alone is the key, so two owners whose Code strings match cannot both be stored,
        // whatever their Type or Name.
        builder.HasKey(b => b.Code);
    }
}
