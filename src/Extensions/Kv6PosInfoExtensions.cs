/*
 * Maps a Kv6PosInfo position message onto a Kv6PosInfoDto for the PostgreSQL layer, copying the
 * message fields one to one and tagging the row with the caller's version string. When both RD
 * coordinates are present and fall inside the accepted box, they are converted to latitude and
 * longitude through CoordinateHelper; otherwise both stay null.
 */
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Helper;
using Prireto.Integration.NDOV.Model.Xml;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv6PosInfoExtensions
{
    public static Kv6PosInfoDto ToKv6PosInfoDto(this Kv6PosInfo thisItem, string version)
    {
        // Both start null and are only assigned together by the tuple below, so the dto never
        // carries one coordinate without the other.
        double? latitude = default;
        double? longitude = default;
        
        if (
            thisItem != null &&
            thisItem.RDX != null &&
            thisItem.RDY != null &&
            IsValidRd(
                thisItem.RDX.Value,
                thisItem.RDY.Value)
        )
        {
            (latitude, longitude) = CoordinateHelper.Transform($"{thisItem.RDX.Value} {thisItem.RDY.Value}");
        }

        var dto = new Kv6PosInfoDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            LinePlanningNumber = thisItem.LinePlanningNumber,
            OperatingDay = thisItem.OperatingDay,
            JourneyNumber = thisItem.JourneyNumber,
            ReinforcementNumber = thisItem.ReinforcementNumber,
            MessageType = thisItem.MessageType,
            Source = thisItem.Source.ToString(),
            UserStopCode = thisItem.UserStopCode,
            PassageSequenceNumber = thisItem.PassageSequenceNumber,
            VehicleNumber = thisItem.VehicleNumber.OrEmpty(),
            Punctuality = thisItem.Punctuality,
            RDX = thisItem.RDX,
            RDY = thisItem.RDY,
            DistanceSinceLastStop = thisItem.DistanceSinceLastStop,
            BlockCode = thisItem.BlockCode,
            WheelChairAccessible = (int?)thisItem.WheelChairAccessible,
            NumberOfCoaches = thisItem.NumberOfCoaches,
            Timestamp = thisItem.Timestamp,
            Version = version,
            Latitude = latitude,
            Longitude = longitude
        };
        dto.SetKindUtc(false);
        return dto;
    }

    /// <summary>
    /// Accepts only points strictly inside x 0 to 300000 and y 300000 to 620000; for example
    /// (155000, 463000) passes, while an x of 0 or a missing value leaves Latitude and Longitude
    /// null.
    /// </summary>
    private static bool IsValidRd(double x, double y)
    {
        return x > 0 && x < 300000 && y > 300000 && y < 620000;
    }
}
