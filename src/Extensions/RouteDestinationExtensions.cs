/*
 * Builds a RouteDestination from one database row, pairing the journey number with the stop id and
 * a label made of the stop id, " - " and the stop name normalized with the caller's rules.
 */
using System.Collections.Generic;
using System.Data;
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class RouteDestinationExtensions
{
    public static RouteDestination ToRouteDestination(this IDataRecord dataRecord, IDictionary<string, string> rules)
    {
        var stopId = dataRecord.GetString("stop_id");
        var journeyNumber = dataRecord.GetString("journey_number");
        var stopName = dataRecord.GetString("stop_name").Normalize(rules, false);
        return new RouteDestination(journeyNumber, stopId, stopId + " - " + stopName);
    }
}
