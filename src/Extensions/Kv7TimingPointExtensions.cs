/*
 * Copies a Kv7TimingPoint into a Kv7TimingPointDto, stringifying DataOwnerCode and passing the
 * rest through.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7TimingPointExtensions
{
    public static Kv7TimingPointDto ToKv7TimingPointDto(this Kv7TimingPoint thisItem)
    {
        var result = new Kv7TimingPointDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            Code = thisItem.Code,
            Name = thisItem.Name,
            Town = thisItem.Town,
            LocationX = thisItem.LocationX,
            LocationY = thisItem.LocationY,
            StopAreaCode = thisItem.StopAreaCode
        };
        return result;
    }
}
