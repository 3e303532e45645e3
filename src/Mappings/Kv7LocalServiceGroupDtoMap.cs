/*
 * Maps Kv7LocalServiceGroupDto to table kv7_local_service_group.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7LocalServiceGroupDtoMap : EntityTypeConfiguration<Kv7LocalServiceGroupDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7LocalServiceGroupDto> builder)
    {
        builder.ToTable("kv7_local_service_group");
        // The key is the owner with LocalServiceLevelCode. The same pair also leads the
        // kv7_local_service_group_validity key, where OperationDate is added.
        builder.HasKey(b => new { b.DataOwnerCode, b.LocalServiceLevelCode });
    }
}
