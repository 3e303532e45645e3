/*
 * Maps data-reader rows, by column name, into three API types: stops on a trip, stops on a route,
 * and route destinations. Each mapper passes the stop name through Normalize with the caller's
 * rules dictionary. The last two also build a display label that joins the stop id and that name.
 */
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.Domain.API;
using System.Collections.Generic;
using System.Data;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions
{
    public static class DataRecordExtensions
    {
        /// <summary>
        /// Reads six columns, with stop_sequence and both times going through typed getters. The
        /// constructor takes them in a different order than they are read.
        /// </summary>
        public static TripStopInfo ToTripStopInfo(this IDataRecord dataRecord, IDictionary<string, string> rules)
        {
            var stopName = dataRecord.GetString("stop_name").Normalize(rules);
            var stopId = dataRecord.GetString("stop_id");
            var stopSequence = dataRecord.GetInteger("stop_sequence");
            var journeyNumber = dataRecord.GetString("journey_number");
            var arrivalTime = dataRecord.GetTimeSpan("arrival_time");
            var departureTime = dataRecord.GetTimeSpan("departure_time");

            return new TripStopInfo(stopId, stopName, journeyNumber, stopSequence, arrivalTime, departureTime);
        }

        public static StopByRoute ToStopByRoute(this IDataRecord dataRecord, IDictionary<string, string> rules)
        {
            var stopName = dataRecord.GetString("stop_name").Normalize(rules);
            var stopId = dataRecord.GetString("stop_id");
            var direction = dataRecord.GetString("direction");
            // Example: id "1234" and name "Centrum" give the label "1234 - Centrum", while the raw
            // id is kept as well.
            return new StopByRoute(stopId, $"{stopId} - {stopName}", direction);
        }

        public static RouteDestination ToRouteDestination(this IDataRecord dataRecord, IDictionary<string, string> rules)
        {
            var destinationStopId = dataRecord.GetString("stop_id");
            var journeyNumber = dataRecord.GetString("journey_number");
            var stopName = dataRecord.GetString("stop_name").Normalize(rules);
            // Uses the same "id - name" label form as ToStopByRoute, so stops read alike in both
            // lists.
            return new RouteDestination(journeyNumber, destinationStopId, $"{destinationStopId} - {stopName}");
        }
    }
}
