/*
 * Copies a Kv7UserTimingPoint into a Kv7UserTimingPointDto, converting both owner codes with
 * ToString.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7UserTimingPointExtensions
{
    public static Kv7UserTimingPointDto ToKv7UserTimingPointDto(this Kv7UserTimingPoint thisItem)
    {
        var result = new Kv7UserTimingPointDto()
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            UserStopCode = thisItem.UserStopCode,
            TimingPointDataOwnerCode = thisItem.TimingPointDataOwnerCode.ToString(),
            TimingPointCode = thisItem.TimingPointCode,
            GetIn = thisItem.GetIn,
            GetOut = thisItem.GetOut
        };

        return result;
    }
}
