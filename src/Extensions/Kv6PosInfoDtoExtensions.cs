/*
 * Turns Kv6 position records into an NdovState holding vehicle number, state and last-online time.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Domain;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv6PosInfoDtoExtensions
{
    public static NdovState ToNdovState(this Kv6PosInfoDto thisItem)
    {
        var result = new NdovState
        {
            VehicleNo = thisItem.VehicleNumber,
            State = thisItem.MessageType,
            LastOnline = thisItem.Timestamp,
        };
        return result;
    }

    /// <summary>
    /// Depends on the caller's order. Item 0 gives vehicle, state and LastOnline, and item 1 gives
    /// only LastOffline. Later items are ignored, and an empty list fails on index 0.
    /// </summary>
    public static NdovState ToNdovState(this IList<Kv6PosInfoDto> thisItems)
    {
        var result = new NdovState
        {
            VehicleNo = thisItems[0].VehicleNumber,
            State = thisItems[0].MessageType,
            LastOnline = thisItems[0].Timestamp,
        };
        if (thisItems.Count > 1)
        {
            result.LastOffline = thisItems[1].Timestamp;
        }
        return result;
    }
}
