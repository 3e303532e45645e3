/*
 * Maps Kv15StopMessageDto to table kv15_stop_message.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv15StopMessageDtoMap : EntityTypeConfiguration<Kv15StopMessageDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv15StopMessageDto> builder)
    {
        builder.ToTable("kv15_stop_message");
        // A stop message is identified by its owner plus its dated message number, so equal
        // numbers on different dates do not clash.
        builder.HasKey(b => new { b.DataOwnerCode, b.MessageCodeDate, b.MessageCodeNumber });
    }
}
