/*
 * Copies a Kv7LocalServiceGroupValidity into its DTO with DataOwnerCode stringified. The three
 * values set are the full composite key of kv7_local_service_group_validity, so each OperationDate
 * of a service level becomes its own row.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7LocalServiceGroupValidityExtensions
{
    public static Kv7LocalServiceGroupValidityDto ToKv7LocalServiceGroupValidityDto(this Kv7LocalServiceGroupValidity thisItem)
    {
        var result = new Kv7LocalServiceGroupValidityDto()
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            LocalServiceLevelCode = thisItem.LocalServiceLevelCode,
            OperationDate = thisItem.OperationDate
        };
        return result;
    }
}
