/*
 * Turns one database row into a StopByRoute, keeping the direction as text and labelling the stop
 * as its id followed by " - " and the name normalized with the caller's rules.
 */
using System.Collections.Generic;
using System.Data;
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class StopByRouteExtensions
{
    public static StopByRoute ToStopByRoute(this IDataRecord dataRecord, IDictionary<string, string> rules)
    {
        var stopName = dataRecord.GetString("stop_name").Normalize(rules, false);
        var stopId = dataRecord.GetString("stop_id");
        var direction = dataRecord.GetString("direction");

        return new StopByRoute
        {
            StopId = stopId,
            Direction = direction,
            StopName = stopId + " - " + stopName
        };
    }
}
