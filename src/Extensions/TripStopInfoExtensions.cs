/*
 * Reads one database row of a trip's stop times into a TripStopInfo, normalizing the stop name
 * with the supplied rules.
 */
using System.Collections.Generic;
using System.Data;
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class TripStopInfoExtensions
{
    public static TripStopInfo ToTripStopInfo(this IDataRecord dataRecord, IDictionary<string, string> rules)
    {
        // Unlike the route destination and stop-by-route mappings, the normalized name is stored
        // without the stop id prefix.
        var stopName = dataRecord.GetString("stop_name").Normalize(rules, false);

        var stopId = dataRecord.GetString("stop_id");
        var stopSequence = dataRecord.GetInteger("stop_sequence");
        // The journey_number column is what fills TripId in the result.
        var journeyNumber = dataRecord.GetString("journey_number");
        var arrivalTime = dataRecord.GetTimeSpan("arrival_time");
        var departureTime = dataRecord.GetTimeSpan("departure_time");
        // Only the shape distance is read as nullable; the sequence and both times use
        // non-nullable getters.
        var shapeDistTraveled = dataRecord.GetNullableDouble("shape_dist_traveled");

        return new TripStopInfo
        {
            StopId = stopId,
            StopName = stopName,
            TripId = journeyNumber,
            StopSequence = stopSequence,
            ArrivalTime = arrivalTime,
            DepartureTime = departureTime,
            ShapeDistTraveled = shapeDistTraveled
        };
    }
}
