/*
 * Copies a Kv7Line into a Kv7LineDto, converting DataOwnerCode and TransportType with ToString and
 * passing the remaining values through as they are.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7LineExtensions
{
    public static Kv7LineDto ToKv7LineDto(this Kv7Line thisItem)
    {
        var result = new Kv7LineDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            PlanningNumber = thisItem.PlanningNumber,
            PublicNumber = thisItem.PublicNumber,
            Name = thisItem.Name,
            VeTagNumber = thisItem.VeTagNumber,
            TransportType = thisItem.TransportType.ToString(),
            Color = thisItem.Color,
            TextColor = thisItem.TextColor
        };
        return result;
    }
}
