/*
 * Holds one flat row of stop monitoring for a trip: the route and trip, the stop and its sequence,
 * aimed and expected times, the vehicle and its type, its live position and status, and the trip's
 * origin and destination stops. Strings start empty rather than null, so only the members typed
 * nullable can show that a value is missing.
 */
namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// One stop of a monitored trip; dates carry the offset of the configured time zone.
/// </summary>
public class RawStopMonitoring
{
    public string TripId { get; set; } = string.Empty;
    public string RouteId { get; set; } = string.Empty;
    public string RouteName { get; set; } = string.Empty;
    public string RouteColor { get; set; } = string.Empty;
    public string StopScheduleRelationship { get; set; } = string.Empty;
    /// <summary>
    /// A DateTimeOffset that is never set stays at default(DateTimeOffset) with a zero offset, not
    /// the configured one, so a zero offset can mean the date was never filled.
    /// </summary>
    public DateTimeOffset TripStartDate { get; set; }
    public string DestinationName { get; set; } = string.Empty;
    public string? TripHeadsign { get; set; }
    public string StopId { get; set; } = string.Empty;
    public string StopName { get; set; } = string.Empty;
    public string? StopPlatformName { get; set; }
    /// <summary>
    /// Stop coordinates are not nullable and read 0 when unset, while the live vehicle position
    /// further down uses nullable fields.
    /// </summary>
    public double StopLatitude { get; set; }
    public double StopLongitude { get; set; }
    public int StopSequence { get; set; }
    public DateTimeOffset RecordedAt { get; set; }
    /// <summary>
    /// ArrivalDelay is a separate stored int and is not computed here from the expected and aimed
    /// dates.
    /// </summary>
    public DateTimeOffset ExpectedArrivalDate { get; set; }
    public DateTimeOffset ExpectedDepartureDate { get; set; }
    public DateTimeOffset AimedArrivalDate { get; set; }
    public DateTimeOffset AimedDepartureDate { get; set; }
    public string VehicleLabel { get; set; } = string.Empty;
    public string VehicleTypeName { get; set; } = string.Empty;
    public string VehicleTypeShortName { get; set; } = string.Empty;
    public string VehicleTypeDescription { get; set; } = string.Empty;
    public string TransportMode { get; set; } = string.Empty;
    /// <summary>
    /// CurrentStopId, CurrentStatus and the Position fields are nullable, so a row without live
    /// vehicle data can leave them null.
    /// </summary>
    public string? CurrentStopId { get; set; }
    public string? CurrentStatus { get; set; }
    public double? PositionLatitude { get; set; }
    public double? PositionLongitude { get; set; }
    public double? PositionSpeed { get; set; }
    public int ArrivalDelay { get; set; }
    public string AgencyId { get; set; } = string.Empty;
    public bool IsCancelled { get; set; }

    /// <summary>
    /// True for rows read from the live data; stops filled in from the schedule set it to false.
    /// </summary>
    public bool IsRealtime { get; set; } = true;

    public string Version { get; set; } = string.Empty;
    public string PatternId { get; set; } = string.Empty;
    public string BlockId { get; set; } = string.Empty;
    public string RouteType { get; set; } = string.Empty;
    public string Direction { get; set; } = string.Empty;
    public double? ShapeDistTraveled { get; set; }
    public double? RemainingDistance { get; set; }
    public string OriginStopId { get; set; } = string.Empty;
    public string OriginStopName { get; set; } = string.Empty;
    public int OriginStopSequence { get; set; }
    public DateTimeOffset OriginArrivalDate { get; set; }
    public DateTimeOffset OriginDepartureDate { get; set; }
    public string DestinationStopId { get; set; } = string.Empty;
    public string DestinationStopName { get; set; } = string.Empty;
    public int DestinationStopSequence { get; set; }
    public DateTimeOffset DestinationArrivalDate { get; set; }
    public DateTimeOffset DestinationDepartureDate { get; set; }
}
