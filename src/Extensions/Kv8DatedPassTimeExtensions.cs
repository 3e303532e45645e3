/*
 * Flattens a Kv8DatedPassTime CSV record into a Kv8DatedPassTimeDto for the PostgreSQL layer.
 * Plain values such as codes, numbers, flags and times are copied as they are, while many typed
 * fields are turned into strings, some with ToString and others with ToDescriptionString.
 * LineDirection is shifted down by one, and the finished dto goes through SetKindUtc before it is
 * returned.
 */
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

/// <summary>
/// Extension holder for the pass time conversion; it has no fields and keeps no state between
/// calls.
/// </summary>
public static class Kv8DatedPassTimeExtensions
{
    /// <summary>
    /// Apart from LineDirection and the null-conditional TimingPointDataOwnerCode, each value is
    /// passed through or converted to text without any checks, and a null thisItem throws on the
    /// first property read.
    /// </summary>
    public static Kv8DatedPassTimeDto ToKv8DatedPassTimeDto(
        this Kv8DatedPassTime thisItem)
    {
        // The raw direction is taken as an integer and, when positive, lowered by one in the
        // initializer below: 1 becomes 0 and 2 becomes 1, while 0 or a negative value is stored
        // unchanged, so a source value of 0 and a source value of 1 both end up as 0.
        var lineDirection = (int)thisItem.LineDirection;

        // Converted text follows two conventions: DataOwnerCode, TripStopStatus,
        // WheelChairAccessible, JourneyStopType and VejoTripStatusType use ToString, while
        // MessageType, OperatorCode, the reason and advice types and the other converted fields
        // use ToDescriptionString, so swapping one call for the other changes the text stored for
        // that column. TimingPointDataOwnerCode uses ?. so a null value stays null instead of
        // throwing.
        var dto = new Kv8DatedPassTimeDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            OperationDate = thisItem.OperationDate,
            LinePlanningNumber = thisItem.LinePlanningNumber,
            JourneyNumber = thisItem.JourneyNumber,
            FortifyOrderNumber = thisItem.FortifyOrderNumber,
            UserStopOrderNumber = thisItem.UserStopOrderNumber,
            UserStopCode = thisItem.UserStopCode,
            LocalServiceLevelCode = thisItem.LocalServiceLevelCode,
            JourneyPatternCode = thisItem.JourneyPatternCode,
            LineDirection = lineDirection > 0 ? lineDirection - 1 : lineDirection,
            LastUpdateTimeStamp = thisItem.LastUpdateTimeStamp,
            DestinationCode = thisItem.DestinationCode,
            IsTimingStop = thisItem.IsTimingStop,
            ExpectedArrivalTime = thisItem.ExpectedArrivalTime,
            ExpectedDepartureTime = thisItem.ExpectedDepartureTime,
            TripStopStatus = thisItem.TripStopStatus.ToString(),
            MessageContent = thisItem.MessageContent,
            MessageType = thisItem.MessageType.ToDescriptionString(),
            SideCode = thisItem.SideCode,
            NumberOfCoaches = thisItem.NumberOfCoaches,
            WheelChairAccessible = thisItem.WheelChairAccessible.ToString(),
            OperatorCode = thisItem.OperatorCode.ToDescriptionString(),
            ReasonType = thisItem.ReasonType.ToDescriptionString(),
            SubReasonType = thisItem.SubReasonType.ToDescriptionString(),
            ReasonContent = thisItem.ReasonContent,
            AdviceType = thisItem.AdviceType.ToDescriptionString(),
            SubAdviceType = thisItem.SubAdviceType.ToDescriptionString(),
            AdviceContent = thisItem.AdviceContent,
            TimingPointDataOwnerCode = thisItem.TimingPointDataOwnerCode?.ToString(),
            TimingPointCode = thisItem.TimingPointCode,
            JourneyStopType = thisItem.JourneyStopType.ToString(),
            TargetArrivalTime = thisItem.TargetArrivalTime,
            TargetDepartureTime = thisItem.TargetDepartureTime,
            RecordedArrivalTime = thisItem.RecordedArrivalTime,
            RecordedDepartureTime = thisItem.RecordedDepartureTime,
            VehicleNumber = thisItem.VehicleNumber,
            BlockCode = thisItem.BlockCode,
            LineVeTagNumber = thisItem.LineVeTagNumber,
            VejoJourneyNumber = thisItem.VejoJourneyNumber,
            VehicleJourneyType = thisItem.VehicleJourneyType.ToDescriptionString(),
            VejoBlockNumCode = thisItem.VejoBlockNumCode,
            VejoDepartureTime = thisItem.VejoDepartureTime,
            VejoArrivalTime = thisItem.VejoArrivalTime,
            VejoTripStatusType = thisItem.VejoTripStatusType.ToString(),
            ExtraJourney = thisItem.ExtraJourney,
            CancelledJourney = thisItem.CancelledJourney,
            ShowCancelledTrip = thisItem.ShowCancelledTrip.ToDescriptionString(),
            ShowFlexibleTrip = thisItem.ShowFlexibleTrip.ToDescriptionString(),
            Monitored = thisItem.Monitored,
            MonitoringError = thisItem.MonitoringError.ToDescriptionString(),
            ExtraCall = thisItem.ExtraCall,
            CancelledCall = thisItem.CancelledCall,
            AimedQuayRef = thisItem.AimedQuayRef,
            ExpectedQuayRef = thisItem.ExpectedQuayRef,
            ActualQuayRef = thisItem.ActualQuayRef,
            Occupancy = thisItem.Occupancy.ToDescriptionString(),
            LineDestColor = thisItem.LineDestColor,
            LineDestTextColor = thisItem.LineDestTextColor,
            GetIn = thisItem.GetIn,
            GetOut = thisItem.GetOut,
            LinePublicNumber = thisItem.LinePublicNumber,
            PlannedMonitored = thisItem.PlannedMonitored,
            TransportType = thisItem.TransportType.ToDescriptionString(),
            QuayCode = thisItem.QuayCode,
            RelevantDestNameDetail = thisItem.RelevantDestNameDetail,
            DestinationName = thisItem.DestinationName,
            DestinationDetail = thisItem.DestinationDetail,
            PredictionInaccurate = thisItem.PredictionInaccurate,
            SituationRef = thisItem.SituationRef
        };
        // Runs only after every property above has been set, so it operates on the final values of
        // the dto.
        dto.SetKindUtc(false);
        return dto;
    }
}
