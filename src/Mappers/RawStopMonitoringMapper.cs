/*
 * Maps one stop-monitoring row to a RawStopMonitoring. The constructor looks up the ordinal of
 * each of the 47 expected columns, and Map reads a row by those ordinals. Map normalises the stop
 * name with the caller's rules and passes four optional vehicle and mode texts through OrEmpty. It
 * also sends every date column through SetTimeOffset, which stamps the wall-clock value with the
 * UTC offset the configured zone has at that moment. The time zone key is set only at
 * construction, so every row one instance maps uses the same zone.
 */
using System.Data;
using Prireto.Common.Core.Extensions;
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.Domain.API;
using TimeZoneConverter;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappers;

public class RawStopMonitoringMapper
{
    /// <summary>
    /// Each ordinal field holds a column position found at construction, so Map does no name
    /// lookups per row.
    /// </summary>
    private readonly int _ordTripId;
    private readonly int _ordRouteId;
    private readonly int _ordRouteName;
    private readonly int _ordRouteColor;
    private readonly int _ordStopScheduleRelationship;
    private readonly int _ordTripStartDate;
    private readonly int _ordDestinationName;
    private readonly int _ordTripHeadsign;
    private readonly int _ordStopId;
    private readonly int _ordStopName;
    private readonly int _ordPlatformName;
    private readonly int _ordStopLatitude;
    private readonly int _ordStopLongitude;
    private readonly int _ordStopSequence;
    private readonly int _ordRecordedAt;
    private readonly int _ordExpectedArrivalDate;
    private readonly int _ordExpectedDepartureDate;
    private readonly int _ordAimedArrivalDate;
    private readonly int _ordAimedDepartureDate;
    private readonly int _ordVehicleLabel;
    private readonly int _ordVehicleTypeName;
    private readonly int _ordVehicleTypeShortName;
    private readonly int _ordVehicleTypeDescription;
    private readonly int _ordTransportMode;
    private readonly int _ordCurrentStopId;
    private readonly int _ordCurrentStatus;
    private readonly int _ordPositionLatitude;
    private readonly int _ordPositionLongitude;
    private readonly int _ordPunctuality;
    private readonly int _ordAgencyId;
    private readonly int _ordIsCancelled;
    private readonly int _ordVersion;
    private readonly int _ordPatternId;
    private readonly int _ordBlockId;
    private readonly int _ordRouteType;
    private readonly int _ordDirection;
    private readonly int _ordShapeDistTraveled;
    private readonly int _ordOriginStopId;
    private readonly int _ordOriginStopName;
    private readonly int _ordOriginStopSequence;
    private readonly int _ordOriginArrivalDate;
    private readonly int _ordOriginDepartureDate;
    private readonly int _ordDestinationStopId;
    private readonly int _ordDestinationStopName;
    private readonly int _ordDestinationStopSequence;
    private readonly int _ordDestinationArrivalDate;
    private readonly int _ordDestinationDepartureDate;
    /// <summary>
    /// Time zone identifier handed to TZConvert on every SetTimeOffset call. Only the constructor
    /// sets it, so all dates mapped by one instance get offsets from the same zone.
    /// </summary>
    private string _timeZoneKey;

    /// <summary>
    /// record is used only to resolve column ordinals; rows are read from the record passed to Map.
    /// Each GetOrdinal call throws IndexOutOfRangeException if the query lacks that column, so all
    /// 47 names must be present even when a value is NULL. timeZoneKey is not checked here, and an
    /// unknown key fails only when the first date is converted.
    /// </summary>
    public RawStopMonitoringMapper(IDataRecord record, string timeZoneKey)
    {
        _timeZoneKey = timeZoneKey;
        _ordTripId = record.GetOrdinal("trip_id");
        _ordRouteId = record.GetOrdinal("route_id");
        _ordRouteName = record.GetOrdinal("route_name");
        _ordRouteColor = record.GetOrdinal("route_color");
        _ordStopScheduleRelationship = record.GetOrdinal("stop_schedule_relationship");
        _ordTripStartDate = record.GetOrdinal("trip_start_date");
        _ordDestinationName = record.GetOrdinal("destination_name");
        _ordTripHeadsign = record.GetOrdinal("trip_headsign");
        _ordStopId = record.GetOrdinal("stop_id");
        _ordStopName = record.GetOrdinal("stop_name");
        _ordPlatformName = record.GetOrdinal("platform_name");
        _ordStopLatitude = record.GetOrdinal("stop_latitude");
        _ordStopLongitude = record.GetOrdinal("stop_longitude");
        _ordStopSequence = record.GetOrdinal("stop_sequence");
        _ordRecordedAt = record.GetOrdinal("recorded_at");
        // ExpectedArrivalDate is filled from the effective_arrival_date column, while the
        // departure side reads expected_departure_date.
        _ordExpectedArrivalDate = record.GetOrdinal("effective_arrival_date");
        _ordExpectedDepartureDate = record.GetOrdinal("expected_departure_date");
        _ordAimedArrivalDate = record.GetOrdinal("aimed_arrival_date");
        _ordAimedDepartureDate = record.GetOrdinal("aimed_departure_date");
        _ordVehicleLabel = record.GetOrdinal("vehicle_label");
        _ordVehicleTypeName = record.GetOrdinal("vehicle_type_name");
        _ordVehicleTypeShortName = record.GetOrdinal("vehicle_type_short_name");
        _ordVehicleTypeDescription = record.GetOrdinal("vehicle_type_description");
        _ordTransportMode = record.GetOrdinal("transport_mode");
        _ordCurrentStopId = record.GetOrdinal("current_stop_id");
        _ordCurrentStatus = record.GetOrdinal("current_status");
        _ordPositionLatitude = record.GetOrdinal("position_latitude");
        _ordPositionLongitude = record.GetOrdinal("position_longitude");
        // The punctuality column supplies the value mapped to ArrivalDelay.
        _ordPunctuality = record.GetOrdinal("punctuality");
        _ordAgencyId = record.GetOrdinal("agency_id");
        _ordIsCancelled = record.GetOrdinal("is_cancelled");
        _ordVersion = record.GetOrdinal("version");
        _ordPatternId = record.GetOrdinal("pattern_id");
        _ordBlockId = record.GetOrdinal("block_id");
        _ordRouteType = record.GetOrdinal("route_type");
        _ordDirection = record.GetOrdinal("direction");
        _ordShapeDistTraveled = record.GetOrdinal("shape_dist_traveled");
        _ordOriginStopId = record.GetOrdinal("origin_stop_id");
        _ordOriginStopName = record.GetOrdinal("origin_stop_name");
        _ordOriginStopSequence = record.GetOrdinal("origin_stop_sequence");
        _ordOriginArrivalDate = record.GetOrdinal("origin_arrival_date");
        _ordOriginDepartureDate = record.GetOrdinal("origin_departure_date");
        _ordDestinationStopId = record.GetOrdinal("destination_stop_id");
        _ordDestinationStopName = record.GetOrdinal("destination_stop_name");
        _ordDestinationStopSequence = record.GetOrdinal("destination_stop_sequence");
        _ordDestinationArrivalDate = record.GetOrdinal("destination_arrival_date");
        _ordDestinationDepartureDate = record.GetOrdinal("destination_departure_date");
    }

    /// <summary>
    /// dataRecord must sit on the row to map and have the same column layout as the record given to
    /// the constructor, because only the cached ordinals locate columns. Columns read with plain
    /// getters are treated as required. The nullable ones are trip headsign, platform, the three
    /// vehicle type texts, transport mode, current stop and status, vehicle position and shape
    /// distance.
    /// </summary>
    public RawStopMonitoring Map(IDataRecord dataRecord, IDictionary<string, string> rules)
    {
        var tripId = dataRecord.GetString(_ordTripId);
        var routeId = dataRecord.GetString(_ordRouteId);
        var routeName = dataRecord.GetString(_ordRouteName);
        var routeColor = dataRecord.GetString(_ordRouteColor);
        var stopScheduleRelationship = dataRecord.GetString(_ordStopScheduleRelationship);
        // This is the first of ten DateTime columns. Each stays a plain DateTime until
        // SetTimeOffset attaches the zone offset in the initializer below.
        var tripStartDate = dataRecord.GetDateTime(_ordTripStartDate);
        var destinationName = dataRecord.GetString(_ordDestinationName);
        var tripHeadsign = dataRecord.GetNullableString(_ordTripHeadsign);
        var stopId = dataRecord.GetString(_ordStopId);
        // Only the stop name is normalised with the rules.
        var stopName = dataRecord.GetString(_ordStopName).Normalize(rules, false);
        var stopPlatformName = dataRecord.GetNullableString(_ordPlatformName);
        var stopSequence = dataRecord.GetInteger(_ordStopSequence);
        var stopLatitude = dataRecord.GetDouble(_ordStopLatitude);
        var stopLongitude = dataRecord.GetDouble(_ordStopLongitude);
        var recordedAt = dataRecord.GetDateTime(_ordRecordedAt);
        var expectedArrivalDate = dataRecord.GetDateTime(_ordExpectedArrivalDate);
        var expectedDepartureDate = dataRecord.GetDateTime(_ordExpectedDepartureDate);
        var aimedArrivalDate = dataRecord.GetDateTime(_ordAimedArrivalDate);
        var aimedDepartureDate = dataRecord.GetDateTime(_ordAimedDepartureDate);
        var vehicleLabel = dataRecord.GetString(_ordVehicleLabel);
        var vehicleTypeName = dataRecord.GetNullableString(_ordVehicleTypeName);
        var vehicleTypeShortName = dataRecord.GetNullableString(_ordVehicleTypeShortName);
        var vehicleTypeDescription = dataRecord.GetNullableString(_ordVehicleTypeDescription);
        var transportMode = dataRecord.GetNullableString(_ordTransportMode);
        var currentStopId = dataRecord.GetNullableString(_ordCurrentStopId);
        var currentStatus = dataRecord.GetNullableString(_ordCurrentStatus);
        var positionLatitude = dataRecord.GetNullableDouble(_ordPositionLatitude);
        var positionLongitude = dataRecord.GetNullableDouble(_ordPositionLongitude);
        var arrivalDelay = dataRecord.GetInteger(_ordPunctuality);
        var agencyId = dataRecord.GetString(_ordAgencyId);
        var isCancelled = dataRecord.GetBoolean(_ordIsCancelled);
        var version = dataRecord.GetString(_ordVersion);
        var patternId = dataRecord.GetString(_ordPatternId);
        var blockId = dataRecord.GetString(_ordBlockId);
        var routeType = dataRecord.GetString(_ordRouteType);
        var direction = dataRecord.GetString(_ordDirection);
        var shapeDistTraveled = dataRecord.GetNullableDouble(_ordShapeDistTraveled);
        var originStopId = dataRecord.GetString(_ordOriginStopId);
        var originStopName = dataRecord.GetString(_ordOriginStopName);
        // Origin and destination each carry an id, a name, a sequence and two dates, all read as
        // required values. Their names skip the rule normalisation that the stop name gets.
        var originStopSequence = dataRecord.GetInteger(_ordOriginStopSequence);
        var originArrivalDate = dataRecord.GetDateTime(_ordOriginArrivalDate);
        var originDepartureDate = dataRecord.GetDateTime(_ordOriginDepartureDate);
        var destinationStopId = dataRecord.GetString(_ordDestinationStopId);
        var destinationStopName = dataRecord.GetString(_ordDestinationStopName);
        var destinationStopSequence = dataRecord.GetInteger(_ordDestinationStopSequence);
        var destinationArrivalDate = dataRecord.GetDateTime(_ordDestinationArrivalDate);
        var destinationDepartureDate = dataRecord.GetDateTime(_ordDestinationDepartureDate);
        // Most values are assigned as read. The four nullable vehicle and mode texts pass through
        // OrEmpty, and each of the ten dates goes through SetTimeOffset. That method looks the
        // zone up on every call, so one row costs ten lookups.
        var result = new RawStopMonitoring
        {
            TripId = tripId,
            RouteId = routeId,
            RouteName = routeName,
            RouteColor = routeColor,
            StopScheduleRelationship = stopScheduleRelationship,
            DestinationName = destinationName,
            TripHeadsign = tripHeadsign,
            StopId = stopId,
            StopName = stopName,
            StopPlatformName = stopPlatformName,
            StopSequence = stopSequence,
            StopLatitude = stopLatitude,
            StopLongitude = stopLongitude,
            VehicleLabel = vehicleLabel,
            CurrentStopId = currentStopId,
            CurrentStatus = currentStatus,
            PositionLatitude = positionLatitude,
            PositionLongitude = positionLongitude,
            ArrivalDelay = arrivalDelay,
            AgencyId = agencyId,
            IsCancelled = isCancelled,
            Version = version,
            PatternId = patternId,
            BlockId = blockId,
            RouteType = routeType,
            Direction = direction,
            ShapeDistTraveled = shapeDistTraveled,
            OriginStopId = originStopId,
            OriginStopName = originStopName,
            OriginStopSequence = originStopSequence,
            DestinationStopId = destinationStopId,
            DestinationStopName = destinationStopName,
            DestinationStopSequence = destinationStopSequence,
            VehicleTypeName = vehicleTypeName.OrEmpty(),
            VehicleTypeShortName = vehicleTypeShortName.OrEmpty(),
            VehicleTypeDescription = vehicleTypeDescription.OrEmpty(),
            TransportMode = transportMode.OrEmpty(),
            TripStartDate = SetTimeOffset(tripStartDate),
            RecordedAt = SetTimeOffset(recordedAt),
            ExpectedArrivalDate = SetTimeOffset(expectedArrivalDate),
            ExpectedDepartureDate = SetTimeOffset(expectedDepartureDate),
            AimedArrivalDate = SetTimeOffset(aimedArrivalDate),
            AimedDepartureDate = SetTimeOffset(aimedDepartureDate),
            OriginArrivalDate = SetTimeOffset(originArrivalDate),
            OriginDepartureDate = SetTimeOffset(originDepartureDate),
            DestinationArrivalDate = SetTimeOffset(destinationArrivalDate),
            DestinationDepartureDate = SetTimeOffset(destinationDepartureDate)
        };

        return result;
    }

    /// <summary>
    /// Keeps the clock reading and labels it with the zone's offset rather than converting it. The
    /// Kind is reset to Unspecified because the DateTimeOffset constructor throws in two cases: a
    /// Utc-kind value with a non-zero offset, and a Local-kind value with an offset other than the
    /// machine's. For example, 14:00 on a summer day in a zone at UTC+2 becomes 14:00 +02:00, the
    /// instant 12:00 UTC.
    /// </summary>
    private DateTimeOffset SetTimeOffset(DateTime dateTime)
    {
        var tz = TZConvert.GetTimeZoneInfo(_timeZoneKey);
        return new DateTimeOffset(
            dateTime: DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified),
            offset: tz.GetUtcOffset(dateTime)
        );
    }
}
