/*
 * Copies a Kv7Destination into a Kv7DestinationDto field by field. Only DataOwnerCode is
 * converted, to a string; every other value passes through unchanged.
 */
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7DestinationExtensions
{
    public static Kv7DestinationDto ToKv7DestinationDto(this Kv7Destination thisItem)
    {
        var result = new Kv7DestinationDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            Code = thisItem.Code,
            Name50 = thisItem.Name50,
            Name30 = thisItem.Name30,
            Name24 = thisItem.Name24,
            Name19 = thisItem.Name19,
            Name16 = thisItem.Name16,
            Detail24 = thisItem.Detail24,
            Detail19 = thisItem.Detail19,
            Detail16 = thisItem.Detail16,
            Display16 = thisItem.Display16,
            Name21 = thisItem.Name21,
            Detail21 = thisItem.Detail21,
            RelevantNameDetail = thisItem.RelevantNameDetail,
            Color = thisItem.Color,
            TextColor = thisItem.TextColor
        };
        return result;
    }
}
