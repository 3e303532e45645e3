/*
 * Declares the asynchronous reads that the API types are filled from: lines, journey destinations,
 * the stops of journeys and lines, vehicle positions, trip monitoring, a vehicle's shape and
 * stops, and connections at a stop. Most take a dictionary of rules alongside a key such as a line
 * planning number, journey number, trip id or vehicle number.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Domain.API;

namespace Prireto.Integration.NDOV.DataAccess.Interfaces;

public interface INdovDataReadServices
{
    Task<IList<Line>> LoadLinesAsync();
    Task<IList<RouteDestination>> LoadRouteDestinationsAsync(IDictionary<string, string> rules, string linePlanningNumber);
    /// <summary>
    /// The TripId of each returned TripStopInfo holds a journey number, the same kind of key as
    /// journeyNumber.
    /// </summary>
    Task<IList<TripStopInfo>> LoadTripStopInfosAsync(IDictionary<string, string> rules, string journeyNumber);
    Task<IList<StopByRoute>> LoadTripStopInfosByLineAsync(IDictionary<string, string> rules, string linePlanningNumber);
    Task<IList<StopByRoute>> LoadTripStopInfosByAllLinesAsync(IDictionary<string, string> rules);
    Task<IList<VehiclePosition>> LoadVehiclePositionsAsync(string? vehicleNumber = null);
    Task<IList<RawStopMonitoring>> LoadRawStopMonitoringListAsync(IDictionary<string, string> rules, string agencyId, string tripId, string? vehicleNumber, string? stopId = null, bool includeStaticStops = true);
    Task<ShapeJourneyStop?> LoadShapeJourneyStopAsync(IDictionary<string, string> rules, string routeId, string vehicleNumber);
    Task<IList<ConnectionRoute>> LoadConnectionRoutesAsync(string stopId, string routeId, TimeSpan arrivalTime);
}
