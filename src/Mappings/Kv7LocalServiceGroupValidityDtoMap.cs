/*
 * Maps Kv7LocalServiceGroupValidityDto to table kv7_local_service_group_validity.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7LocalServiceGroupValidityDtoMap : EntityTypeConfiguration<Kv7LocalServiceGroupValidityDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7LocalServiceGroupValidityDto> builder)
    {
        builder.ToTable("kv7_local_service_group_validity");
        // OperationDate is part of the key, so a service level valid on three dates is stored as
        // three rows. The same date cannot be stored twice for one owner and level.
        builder.HasKey(b => new { b.DataOwnerCode, b.LocalServiceLevelCode, b.OperationDate });
    }
}
