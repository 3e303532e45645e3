/*
 * Maps rows to ShapeStopInfo. The constructor finds the six column ordinals once, and Map reads a
 * row by them into an object initializer.
 */
using System.Data;
using Prireto.Common.Core.Extensions;
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappers;

public class ShapeStopInfoMapper
{
    private readonly int _ordStopId;
    private readonly int _ordStopName;
    private readonly int _ordStopSequence;
    private readonly int _ordStopLatitude;
    private readonly int _ordStopLongitude;
    private readonly int _ordHasPassed;

    /// <summary>
    /// GetOrdinal throws IndexOutOfRangeException for a missing column. The query must include
    /// has_passed and the five stop columns even if a caller ignores some of them.
    /// </summary>
    public ShapeStopInfoMapper(IDataRecord dataRecord)
    {
        _ordStopId = dataRecord.GetOrdinal("stop_id");
        _ordStopName = dataRecord.GetOrdinal("stop_name");
        _ordStopSequence = dataRecord.GetOrdinal("stop_sequence");
        _ordStopLatitude = dataRecord.GetOrdinal("stop_latitude");
        _ordStopLongitude = dataRecord.GetOrdinal("stop_longitude");
        _ordHasPassed = dataRecord.GetOrdinal("has_passed");
    }

    /// <summary>
    /// rules are used only to normalise the stop name.
    /// </summary>
    public ShapeStopInfo Map(IDataRecord dataRecord, IDictionary<string, string> rules)
    {
        var stopId = dataRecord.GetString(_ordStopId);
        var stopName = dataRecord.GetString(_ordStopName).Normalize(rules, false);
        var sequence = dataRecord.GetInteger(_ordStopSequence);
        var latitude = dataRecord.GetDouble(_ordStopLatitude);
        var longitude = dataRecord.GetDouble(_ordStopLongitude);
        // has_passed is read as a required boolean, and every other column also uses a
        // non-nullable getter, so each column is expected to carry a value.
        var hasPassed = dataRecord.GetBoolean(_ordHasPassed);
        return new ShapeStopInfo()
        {
            StopId = stopId,
            StopName = stopName,
            Sequence = sequence,
            Latitude = latitude,
            Longitude = longitude,
            HasPassed = hasPassed,
        };
    }
}
