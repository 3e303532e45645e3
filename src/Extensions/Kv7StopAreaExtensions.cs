/*
 * Copies a Kv7StopArea into a Kv7StopAreaDto with DataOwnerCode stringified. DataOwnerCode and
 * Code form the kv7_stop_area key, while Name is not part of it.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7StopAreaExtensions
{
    public static Kv7StopAreaDto ToKv7StopAreaDto(this Kv7StopArea thisItem)
    {
        var result = new Kv7StopAreaDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            Code = thisItem.Code,
            Name = thisItem.Name
        };
        return result;
    }
}
