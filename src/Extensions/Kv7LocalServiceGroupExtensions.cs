/*
 * Copies a Kv7LocalServiceGroup into a Kv7LocalServiceGroupDto, converting DataOwnerCode with
 * ToString. The two values it sets are exactly the composite key in Kv7LocalServiceGroupDtoMap.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7LocalServiceGroupExtensions
{
    public static Kv7LocalServiceGroupDto ToKv7LocalServiceGroupDto(this Kv7LocalServiceGroup thisItem)
    {
        var result = new Kv7LocalServiceGroupDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            LocalServiceLevelCode = thisItem.LocalServiceLevelCode
        };
        return result;
    }
}
