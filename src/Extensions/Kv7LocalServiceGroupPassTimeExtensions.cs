/*
 * Flattens a Kv7LocalServiceGroupPassTime into a Kv7LocalServiceGroupPassTimeDto for the
 * kv7_local_service_group_pass_time table. DataOwnerCode, LineDirection, WheelchairAccessible,
 * JourneyStopType, ShowFlexibleTrip and VehicleJourneyType are rendered with ToString, and
 * ProductFormulaType with ToDescriptionString. Every other value is copied unchanged.
 */
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7LocalServiceGroupPassTimeExtensions
{
    public static Kv7LocalServiceGroupPassTimeDto ToKv7LocalServiceGroupPassTimeDto(this Kv7LocalServiceGroupPassTime thisItem)
    {
        var result = new Kv7LocalServiceGroupPassTimeDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            LevelCode = thisItem.LevelCode,
            LinePlanningNumber = thisItem.LinePlanningNumber,
            JourneyNumber = thisItem.JourneyNumber,
            FortifyOrderNumber = thisItem.FortifyOrderNumber,
            UserStopCode = thisItem.UserStopCode,
            UserStopOrderNumber = thisItem.UserStopOrderNumber,
            JourneyPatternCode = thisItem.JourneyPatternCode,
            LineDirection = thisItem.LineDirection.ToString(),
            DestinationCode = thisItem.DestinationCode,
            TargetArrivalTime = thisItem.TargetArrivalTime,
            TargetDepartureTime = thisItem.TargetDepartureTime,
            SideCode = thisItem.SideCode,
            WheelchairAccessible = thisItem.WheelchairAccessible.ToString(),
            JourneyStopType = thisItem.JourneyStopType.ToString(),
            IsTimingStop = thisItem.IsTimingStop,
            ProductFormulaType = thisItem.ProductFormulaType.ToDescriptionString(),
            GetIn = thisItem.GetIn,
            GetOut = thisItem.GetOut,
            ShowFlexibleTrip = thisItem.ShowFlexibleTrip.ToString(),
            LineDestColor = thisItem.LineDestColor,
            LineDestTextColor = thisItem.LineDestTextColor,
            BlockCode = thisItem.BlockCode,
            SequenceInBlock = thisItem.SequenceInBlock,
            VehicleJourneyType = thisItem.VehicleJourneyType.ToString(),
            QuayCode = thisItem.QuayCode,
            PlannedMonitored = thisItem.PlannedMonitored
        };
        return result;
    }
}
