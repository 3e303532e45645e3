/*
 * Configures Entity Framework Core storage for Kv6PosInfoDto: table kv6_pos_info, RDX and RDY as
 * properties, and a composite key.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv6PosInfoDtoMap : EntityTypeConfiguration<Kv6PosInfoDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv6PosInfoDto> builder)
    {
        builder.ToTable("kv6_pos_info");
        builder.Property(b => b.RDX);
        builder.Property(b => b.RDY);
        // Five properties form the key, so two records sharing all five values are the same entity
        // to the context.
        builder.HasKey(b => new
        {
            b.DataOwnerCode,
            b.LinePlanningNumber,
            b.OperatingDay,
            b.JourneyNumber,
            b.ReinforcementNumber
        });
    }
}
