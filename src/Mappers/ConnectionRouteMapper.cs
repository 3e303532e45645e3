/*
 * Maps one database row to a ConnectionRoute. Column ordinals are resolved once in the
 * constructor, and values are read by those ordinals for each row. Interval columns become
 * TimeOnly times of day, while the expected times and delays stay nullable.
 */
using System.Data;
using Prireto.Common.Core.Extensions;
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappers;

public class ConnectionRouteMapper
{
    /// <summary>
    /// The record given to the constructor; Map reads every column from this record.
    /// </summary>
    private IDataRecord _record;
    private readonly int _ordRouteId;
    private readonly int _ordRouteName;
    private readonly int _ordRouteType;
    private readonly int _ordTripId;
    private readonly int _ordStopId;
    private readonly int _ordStopSequence;
    private readonly int _ordAimedArrivalTime;
    private readonly int _ordExpectedArrivalTime;
    private readonly int _ordArrivalDelay;
    private readonly int _ordAimedDepartureTime;
    private readonly int _ordExpectedDepartureTime;
    private readonly int _ordDepartureDelay;

    /// <summary>
    /// GetOrdinal throws IndexOutOfRangeException when a named column is absent. The query must
    /// therefore return all twelve columns, and a missing one fails here rather than during
    /// mapping.
    /// </summary>
    public ConnectionRouteMapper(IDataRecord record)
    {
        _record = record;
        _ordRouteId = _record.GetOrdinal("route_id");
        _ordRouteName = _record.GetOrdinal("route_name");
        _ordRouteType = _record.GetOrdinal("route_type");
        _ordTripId = _record.GetOrdinal("trip_id");
        _ordStopId = _record.GetOrdinal("stop_id");
        _ordStopSequence = _record.GetOrdinal("stop_sequence");
        _ordAimedArrivalTime = _record.GetOrdinal("aimed_arrival_time");
        _ordExpectedArrivalTime = _record.GetOrdinal("expected_arrival_time");
        _ordArrivalDelay = _record.GetOrdinal("arrival_delay");
        _ordAimedDepartureTime = _record.GetOrdinal("aimed_departure_time");
        _ordExpectedDepartureTime = _record.GetOrdinal("expected_departure_time");
        _ordDepartureDelay = _record.GetOrdinal("departure_delay");
    }

    public ConnectionRoute Map(IDataRecord dataRecord)
    {
        // Identifiers, names, route type and stop sequence are read as required values. Only the
        // delays and the expected times go through the nullable getters.
        var routeId = _record.GetString(_ordRouteId);
        var routeName = _record.GetString(_ordRouteName);
        var routeType = _record.GetString(_ordRouteType);
        var tripId = _record.GetString(_ordTripId);
        var stopId = _record.GetString(_ordStopId);
        var stopSequence = _record.GetInteger(_ordStopSequence);
        // Aimed times are required columns. Adding to TimeOnly.MinValue keeps only the time of day, so
        // a value of 24 hours or more wraps into the next day, for example 25:10 becomes 01:10.
        var aimedArrivalTime = TimeOnly.MinValue.Add(_record.GetTimeSpan(_ordAimedArrivalTime));
        var aimedDepartureTime = TimeOnly.MinValue.Add(_record.GetTimeSpan(_ordAimedDepartureTime));
        var arrivalDelay = _record.GetNullableInteger(_ordArrivalDelay);
        var departureDelay = _record.GetNullableInteger(_ordDepartureDelay);
        // When present, expected times wrap the same way as the aimed ones, so 24:30 gives 00:30.
        // A NULL stays null rather than defaulting to midnight.
        var rawExpectedArrivalTime = _record.GetNullableTimeSpan(_ordExpectedArrivalTime);
        var rawExpectedDepartureTime = _record.GetNullableTimeSpan(_ordExpectedDepartureTime);
        var expectedArrivalTime = rawExpectedArrivalTime.HasValue ? TimeOnly.MinValue.Add(rawExpectedArrivalTime.Value) : (TimeOnly?)null;
        var expectedDepartureTime = rawExpectedDepartureTime.HasValue ? TimeOnly.MinValue.Add(rawExpectedDepartureTime.Value) : (TimeOnly?)null;
        // The constructor is positional: the times come aimed arrival, aimed departure, expected
        // arrival, expected departure, and the two delays come last. The order must match
        // ConnectionRoute's parameters.
        return new ConnectionRoute(routeId, routeName, routeType, tripId, stopId, stopSequence, aimedArrivalTime, aimedDepartureTime, expectedArrivalTime, expectedDepartureTime, arrivalDelay, departureDelay);
    }
}
