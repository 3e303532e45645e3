/*
 * Maps Kv8GeneralMessageUpdateDto to table kv8_general_message_update.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv8GeneralMessageUpdateDtoMap : EntityTypeConfiguration<Kv8GeneralMessageUpdateDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv8GeneralMessageUpdateDto> builder)
    {
        builder.ToTable("kv8_general_message_update");
        // MessageType and QuayCode join the message code in the key, so one message number may
        // hold a row per type and quay. Rows that repeat all five values conflict.
        builder.HasKey(b => new { b.DataOwnerCode, b.MessageCodeDate, b.MessageCodeNumber, b.MessageType, b.QuayCode });
    }
}
