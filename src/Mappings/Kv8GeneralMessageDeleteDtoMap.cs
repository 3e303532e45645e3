/*
 * Maps Kv8GeneralMessageDeleteDto to table kv8_general_message_delete.
 */
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappings;

public class Kv8GeneralMessageDeleteDtoMap : EntityTypeConfiguration<Kv8GeneralMessageDeleteDto>
{
    protected override void BaseConfigure(EntityTypeBuilder<Kv8GeneralMessageDeleteDto> builder)
    {
        builder.ToTable("kv8_general_message_delete");
        // The key extends the message code with timing point owner, timing point code and
        // QuayCode, giving one row per message, timing point and quay. Rows that repeat all six
        // values conflict.
        builder.HasKey(b => new { b.DataOwnerCode, b.MessageCodeDate, b.MessageCodeNumber, b.TimingPointDataOwnerCode, b.TimingPointCode, b.QuayCode });
    }
}
