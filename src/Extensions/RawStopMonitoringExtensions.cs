/*
 * Produces a new RawStopMonitoring whose properties are set, one assignment each, from an existing
 * instance. The copy is built in a single object initializer, so the source object is only read
 * and never changed.
 */
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

/// <summary>
/// Extension holder for copying stop monitoring records; it has no fields and shares no state
/// between calls.
/// </summary>
public static class RawStopMonitoringExtensions
{
    /// <summary>
    /// Reads trip, route, stop, timing, vehicle, position, origin and destination values from
    /// thisItem; calling it on a null instance throws a NullReferenceException at the first
    /// property read, since an extension method receives null as an ordinary argument.
    /// </summary>
    public static RawStopMonitoring Clone(this RawStopMonitoring thisItem)
    {
        // Any property of RawStopMonitoring that is not named in this initializer keeps its
        // default value in the result, so a new property on the type has to be listed here as well
        // for it to carry over into the copy.
        return new()
        {
            TripId = thisItem.TripId,
            RouteId = thisItem.RouteId,
            RouteName = thisItem.RouteName,
            RouteColor = thisItem.RouteColor,
            StopScheduleRelationship = thisItem.StopScheduleRelationship,
            TripStartDate = thisItem.TripStartDate,
            DestinationName = thisItem.DestinationName,
            TripHeadsign = thisItem.TripHeadsign,
            StopId = thisItem.StopId,
            StopName = thisItem.StopName,
            StopLatitude = thisItem.StopLatitude,
            StopLongitude = thisItem.StopLongitude,
            StopSequence = thisItem.StopSequence,
            RecordedAt = thisItem.RecordedAt,
            ExpectedArrivalDate = thisItem.ExpectedArrivalDate,
            AimedArrivalDate = thisItem.AimedArrivalDate,
            ExpectedDepartureDate = thisItem.ExpectedDepartureDate,
            AimedDepartureDate = thisItem.AimedDepartureDate,
            VehicleLabel = thisItem.VehicleLabel,
            StopPlatformName = thisItem.StopPlatformName,
            VehicleTypeShortName = thisItem.VehicleTypeShortName,
            VehicleTypeName = thisItem.VehicleTypeName,
            VehicleTypeDescription = thisItem.VehicleTypeDescription,
            TransportMode = thisItem.TransportMode,
            CurrentStopId = thisItem.CurrentStopId,
            CurrentStatus = thisItem.CurrentStatus,
            PositionLatitude = thisItem.PositionLatitude,
            PositionLongitude = thisItem.PositionLongitude,
            PositionSpeed = thisItem.PositionSpeed,
            ArrivalDelay = thisItem.ArrivalDelay,
            AgencyId = thisItem.AgencyId,
            IsCancelled = thisItem.IsCancelled,
            IsRealtime = thisItem.IsRealtime,
            Version = thisItem.Version,
            PatternId = thisItem.PatternId,
            BlockId = thisItem.BlockId,
            Direction = thisItem.Direction,
            ShapeDistTraveled = thisItem.ShapeDistTraveled,
            RouteType = thisItem.RouteType,
            OriginStopId = thisItem.OriginStopId,
            OriginStopName = thisItem.OriginStopName,
            OriginStopSequence = thisItem.OriginStopSequence,
            OriginArrivalDate = thisItem.OriginArrivalDate,
            OriginDepartureDate = thisItem.OriginDepartureDate,
            DestinationStopId = thisItem.DestinationStopId,
            DestinationStopName = thisItem.DestinationStopName,
            DestinationStopSequence = thisItem.DestinationStopSequence,
            DestinationArrivalDate = thisItem.DestinationArrivalDate,
            DestinationDepartureDate = thisItem.DestinationDepartureDate
        };
    }
}
