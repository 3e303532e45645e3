/*
 * Maps Kv7LineDto to table kv7_line.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv7LineDtoMap : EntityTypeConfiguration<Kv7LineDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv7LineDto> builder)
    {
        builder.ToTable("kv7_line");
        // Lines are keyed by owner and PlanningNumber; PublicNumber plays no part in the key.
        builder.HasKey(b => new { b.DataOwnerCode, b.PlanningNumber });
    }
}
