/*
 * Maps vehicle position rows to VehiclePosition, finding ten column ordinals once at construction
 * and reading each row by them. The two coordinates are combined into a Location.
 */
using System.Data;
using Prireto.Common.Core.Extensions;
using Prireto.Common.DataAccess;
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Mappers;

public class VehiclePositionMapper
{
    private readonly int _ordAgencyId;
    private readonly int _ordRouteId;
    private readonly int _ordTripId;
    private readonly int _ordStopId;
    private readonly int _ordVehicleLabel;
    private readonly int _ordLatitude;
    private readonly int _ordLongitude;
    private readonly int _ordTimestamp;
    private readonly int _ordRouteType;
    private readonly int _ordIsActive;

    public VehiclePositionMapper(IDataRecord record)
    {
        _ordAgencyId = record.GetOrdinal("agency_id");
        _ordRouteId = record.GetOrdinal("route_id");
        _ordTripId = record.GetOrdinal("trip_id");
        _ordStopId = record.GetOrdinal("stop_id");
        // The vehicle_number column feeds the vehicle label, and vehicle_timestamp feeds the
        // timestamp.
        _ordVehicleLabel = record.GetOrdinal("vehicle_number");
        _ordLatitude = record.GetOrdinal("latitude");
        _ordLongitude = record.GetOrdinal("longitude");
        _ordTimestamp = record.GetOrdinal("vehicle_timestamp");
        _ordRouteType = record.GetOrdinal("route_type");
        _ordIsActive = record.GetOrdinal("is_active");
    }

    /// <summary>
    /// Only agency id, coordinates and is_active are read as required values. Vehicle label,
    /// timestamp, trip, route, route type and stop are nullable and are passed on as null when the
    /// column is NULL.
    /// </summary>
    public VehiclePosition Map(IDataRecord dataRecord)
    {
        var agencyId = dataRecord.GetString(_ordAgencyId);
        var vehicleLabel = dataRecord.GetNullableString(_ordVehicleLabel);
        var latitude = dataRecord.GetDouble(_ordLatitude);
        var longitude = dataRecord.GetDouble(_ordLongitude);
        var timestamp = dataRecord.GetNullableDateTime(_ordTimestamp);
        var isActive = dataRecord.GetBoolean(_ordIsActive);
        var tripId = dataRecord.GetNullableString(_ordTripId);
        var routeId = dataRecord.GetNullableString(_ordRouteId);
        var routeType = dataRecord.GetNullableString(_ordRouteType);
        var stopId = dataRecord.GetNullableString(_ordStopId);
        var location = new Location(latitude, longitude);
        // VehiclePosition is built positionally, so the argument order must match its constructor.
        // Trip, route, route type and stop are all nullable strings, so swapping any of them would
        // still compile.
        var result = new VehiclePosition(agencyId, vehicleLabel, location, timestamp, isActive, tripId, routeId, routeType, stopId);
        return result;
    }
}
