/*
 * Maps shape rows to ShapeInfo. The six column ordinals are resolved once at construction, and
 * each row is read by them.
 */
using System.Data;
using Prireto.Common.Core.Extensions;
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappers;

public class ShapeInfoMapper
{
    private readonly int _ordAgencyId;
    private readonly int _ordTripId;
    private readonly int _ordSequence;
    private readonly int _ordLatitude;
    private readonly int _ordLongitude;
    private readonly int _ordDistance;

    public ShapeInfoMapper(IDataRecord dataRecord)
    {
        _ordAgencyId = dataRecord.GetOrdinal("agency_id");
        _ordTripId = dataRecord.GetOrdinal("trip_id");
        _ordSequence = dataRecord.GetOrdinal("sequence");
        _ordLatitude = dataRecord.GetOrdinal("latitude");
        _ordLongitude = dataRecord.GetOrdinal("longitude");
        _ordDistance = dataRecord.GetOrdinal("distance_traveled");
    }

    public ShapeInfo Map(IDataRecord dataRecord)
    {
        var agencyId = dataRecord.GetString(_ordAgencyId);
        var tripId = dataRecord.GetString(_ordTripId);
        var sequence = dataRecord.GetInteger(_ordSequence);
        // distance_traveled may be NULL and stays null, while latitude and longitude are required.
        // ShapeInfo takes distance before the coordinates, and latitude and longitude are both
        // doubles, so swapping those two arguments would still compile.
        var distance = dataRecord.GetNullableDouble(_ordDistance);
        var latitude = dataRecord.GetDouble(_ordLatitude);
        var longitude = dataRecord.GetDouble(_ordLongitude);
        return new ShapeInfo(agencyId, tripId, sequence, distance, latitude, longitude);
    }
}
