/*
 * Reads NDOV transit data through short-lived data contexts and shapes it for callers: line,
 * destination and stop lists are cut to one entry per stop id and ordered with
 * ListExtensions.OrderByNumberFirst. The stop-monitoring path loads realtime rows and can append
 * the scheduled stops that follow the latest known stop, with projected arrival times. It then
 * sets each row's remaining distance along the route shape and sorts the rows by stop sequence. A
 * static per-trip cache, shared by every instance, keeps the last monitored stop of each trip, so
 * a trip with no realtime rows can still be extended from its cached stop. Old cache entries are
 * pruned whenever a sample stop is found.
 */
using System.Collections.Concurrent;
using Prireto.Common.Core;
using Prireto.Common.Core.Extensions;
using Prireto.Common.Core.Utils;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.DataAccess.Interfaces;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.AppCode;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Interfaces;
using Prireto.Integration.NDOV.Domain;
using Prireto.Integration.NDOV.Domain.API;
using Prireto.Integration.NDOV.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services;

public class NdovDataReadServices : NdovDataServiceBase, INdovDataReadServices
{
    /// <summary>
    /// Static, so every instance and request shares it, keyed by trip id and holding the last
    /// monitored stop seen for that trip. Entries are added only in GetSampleStop and removed only
    /// in CleanupTripState.
    /// </summary>
    private static readonly ConcurrentDictionary<string, RawStopMonitoring> TripState = new();
    private readonly ILogger<NdovDataReadServices> _logger;
    private readonly NdovServicesSettings _settings;

    public NdovDataReadServices(INdovDataContextFactory dataContextFactory, INdovServicesSettingsProvider settingsProvider, ILoggerFactory loggerFactory) : base(dataContextFactory, loggerFactory)
    {
        // Settings are read once here, and their TimeZoneInfo drives both the stop-monitoring
        // query and the age checks in CleanupTripState.
        _settings = settingsProvider.Get();
        _logger = loggerFactory.CreateLogger<NdovDataReadServices>();
    }

    public async Task<IList<Line>> LoadLinesAsync()
    {
        // Each method opens its own context, created with the method's name, and disposes it when
        // the method returns.
        await using var repo = DataContextFactory.Create(nameof(LoadLinesAsync));
        // Loads the whole Lines set into memory, so OrderByNumberFirst on Id sorts it client-side.
        List<Line> list = await repo.Lines.ToListAsync();

        return ListExtensions.OrderByNumberFirst(list, x => x.Id);
    }

    public async Task<IList<RouteDestination>> LoadRouteDestinationsAsync(IDictionary<string, string> rules, string linePlanningNumber)
    {
        await using var repo = DataContextFactory.Create(nameof(LoadRouteDestinationsAsync));
        IList<RouteDestination> items = await repo.LoadRouteDestinationsAsync(linePlanningNumber, rules);

        // Keeps one entry per StopId. Every item in a group shares that StopId, so the inner
        // OrderBy, a stable sort, leaves the group in source order and First takes the item the
        // repository returned first.
        var list = items.GroupBy(x => x.StopId).Select(g => g.OrderBy(s => s.StopId).First()).ToList();

        return ListExtensions.OrderByNumberFirst(list, x => x.StopId);
    }

    public async Task<IList<TripStopInfo>> LoadTripStopInfosAsync(IDictionary<string, string> rules, string journeyNumber)
    {
        await using var repo = DataContextFactory.Create(nameof(LoadTripStopInfosAsync));
        var tripStopInfos = await repo.LoadTripStopInfosAsync(journeyNumber, rules, "");

        // After the same one-per-stop reduction, only StopId and StopName are kept, with the id
        // prefixed to the name: stop 1234 named Main Square becomes "1234 - Main Square". Other
        // fields keep their defaults.
        var list = tripStopInfos.GroupBy(x => x.StopId).Select(g => g.OrderBy(s => s.StopId).First()).Select(x => new TripStopInfo
        {
            StopId = x.StopId,
            StopName = x.StopId + " - " + x.StopName
        }).ToList();

        return ListExtensions.OrderByNumberFirst(list, x => x.StopId);
    }

    public async Task<IList<StopByRoute>> LoadTripStopInfosByLineAsync(IDictionary<string, string> rules, string linePlanningNumber)
    {
        await using var repo = DataContextFactory.Create(nameof(LoadTripStopInfosByLineAsync));

        // LoadRouteDestinationsAsync opens and disposes its own context, so two contexts are alive
        // at once here and this one serves only the next query.
        IList<RouteDestination> destinations = await LoadRouteDestinationsAsync(rules, linePlanningNumber);
        // Trip ids come from the de-duplicated destinations, so only one trip per destination stop
        // id feeds the stop query.
        string[] tripIds = destinations.Select(d => d.TripId).ToArray();
        IList<StopByRoute> tripStopInfos = await repo.LoadTripStopInfosByTripsAsync(tripIds, rules);

        var list = tripStopInfos.GroupBy(x => x.StopId).Select(g => g.OrderBy(s => s.StopId).First()).ToList();

        return ListExtensions.OrderByNumberFirst(list, x => x.StopId);
    }

    public async Task<IList<StopByRoute>> LoadTripStopInfosByAllLinesAsync(IDictionary<string, string> rules)
    {
        await using var repo = DataContextFactory.Create(nameof(LoadTripStopInfosByAllLinesAsync));
        IList<StopByRoute> tripStopInfos = await repo.LoadTripStopInfosAllLinesAsync(rules);

        var list = tripStopInfos.GroupBy(x => x.StopId).Select(g => g.OrderBy(s => s.StopId).First()).ToList();

        return ListExtensions.OrderByNumberFirst(list, x => x.StopId);
    }

    public async Task<IList<VehiclePosition>> LoadVehiclePositionsAsync(string? vehicleNumber = null)
    {
        await using var repo = DataContextFactory.Create(nameof(LoadVehiclePositionsAsync));
        return await repo.LoadVehiclePositionsAsync(vehicleNumber);
    }

    public async Task<IList<RawStopMonitoring>> LoadRawStopMonitoringListAsync(IDictionary<string, string> rules, string agencyId, string tripId, string? vehicleNumber, string? stopId = null, bool includeStaticStops = true)
    {
        await using var repo = DataContextFactory.Create(nameof(LoadRawStopMonitoringListAsync));
        // Realtime rows for the trip. The list is extended in place below, which is why
        // CheckStopsMonitoringConnectionAsync takes it as a List.
        var result = await repo.LoadRawStopMonitoringListAsync(rules, _settings.TimeZoneInfo, agencyId, tripId, vehicleNumber, stopId);

        if (includeStaticStops)
        {
            // Appends scheduled future stops to result. Any error there is logged and swallowed,
            // so the rows still go on to the distance step.
            await CheckStopsMonitoringConnectionAsync(result, tripId, rules);
        }

        // Runs last so that appended static stops also get a RemainingDistance and take part in
        // the final order by StopSequence.
        return await FetchStopDistanceAsync(result);
    }

    public async Task<ShapeJourneyStop?> LoadShapeJourneyStopAsync(IDictionary<string, string> rules, string routeId, string vehicleNumber)
    {
        await using var repo = DataContextFactory.Create(nameof(LoadShapeJourneyStopAsync));
        return await repo.LoadShapeJourneyStopAsync(routeId, vehicleNumber, rules);
    }

    public async Task<IList<ConnectionRoute>> LoadConnectionRoutesAsync(string stopId, string routeId, TimeSpan arrivalTime)
    {
        await using var repo = DataContextFactory.Create(nameof(LoadConnectionRoutesAsync));
        return await repo.LoadConnectionRoutesAsync(stopId, routeId, arrivalTime);
    }

    private async Task CheckStopsMonitoringConnectionAsync(List<RawStopMonitoring> stopMonitoring, string tripId, IDictionary<string, string> rules)
    {
        // Also records the last row in TripState, or, when there are no rows, falls back to the
        // cached stop for this trip.
        RawStopMonitoring? sampleStop = GetSampleStop(stopMonitoring, tripId);
        if (sampleStop == null)
        {
            return;
        }

        try
        {
            await using var repo = DataContextFactory.Create(nameof(CheckStopsMonitoringConnectionAsync));
            // The schedule is looked up with the sample's own TripId and RouteId, which for a
            // cached sample come from an earlier call.
            var tripStopInfos = await repo.LoadTripStopInfosAsync(sampleStop.TripId, rules, sampleStop.RouteId);

            int stopIndexOfMonitoring = tripStopInfos.FindIndex(x => x.StopId == sampleStop.StopId);
            // Without the sample's stop in the schedule there is no anchor for projecting times,
            // so nothing is appended.
            if (stopIndexOfMonitoring != -1)
            {
                FillStaticStopList(stopMonitoring, tripStopInfos, sampleStop);
            }

            // Runs after the list has been filled, so the last entry is the furthest scheduled
            // stop, not the current one; a trip whose stop is not in the schedule is checked too.
            CleanupTripState(stopMonitoring);
        }
        catch (Exception ex)
        {
            // sampleStop is non-null here because it was checked before the try.
            _logger.LogError(ex, "Error CheckStopsMonitoringConnectionAsync {vehicleId} {message}", sampleStop.VehicleLabel, ex.Message);
        }
    }

    /// <summary>
    /// Appends each scheduled stop with a higher StopSequence than the sample that is not already
    /// listed, carrying the sample's current delay forward. Example: the sample is expected at
    /// 10:05 against a scheduled 10:00, and the later stops are scheduled for 10:03 and 10:07; the
    /// first gets 10:08 and the second 10:12.
    /// </summary>
    private static void FillStaticStopList(IList<RawStopMonitoring> stopMonitoring, IList<TripStopInfo> tripStopInfos, RawStopMonitoring sampleStop)
    {
        HashSet<string> stops = new HashSet<string>(stopMonitoring.Select(s => s.StopId));
        var futureStops = tripStopInfos.Where(s => s.StopSequence > sampleStop.StopSequence).OrderBy(s => s.StopSequence).ToList();
        if (futureStops.Count > 0)
        {
            TripStopInfo? currentStopInfo = tripStopInfos.FirstOrDefault(s => s.StopSequence == sampleStop.StopSequence);
            TripStopInfo firstFutureStop = futureStops.First();
            double minutesToFirstFutureStop = currentStopInfo == null ? 0 : (firstFutureStop.ArrivalTime - currentStopInfo.ArrivalTime).TotalMinutes;
            // A missing current stop, or a zero or negative gap, becomes one minute, so projected
            // times keep increasing.
            if (minutesToFirstFutureStop <= 0) minutesToFirstFutureStop = 1;
            DateTimeOffset lastArrivalDate = sampleStop.ExpectedArrivalDate.AddMinutes(minutesToFirstFutureStop);

            for (int i = 0; i < futureStops.Count; i++)
            {
                TripStopInfo futureStop = futureStops[i];
                // The clock advances for every future stop, including stops skipped below because
                // they are already listed, so later projections keep the scheduled spacing.
                if (i > 0)
                {
                    TripStopInfo prev = futureStops[i - 1];
                    double timeDiff = (futureStop.ArrivalTime - prev.ArrivalTime).TotalMinutes;
                    if (timeDiff <= 0) timeDiff = 1;
                    lastArrivalDate = lastArrivalDate.AddMinutes(timeDiff);
                }

                if (stops.Add(futureStop.StopId))
                {
                    // The clone keeps the sample's trip, route and vehicle fields. Only the
                    // stop-specific fields and both arrival dates are overwritten, and IsRealtime
                    // set to false marks the row as projected.
                    RawStopMonitoring newStop = sampleStop.Clone();

                    newStop.IsRealtime = false;
                    newStop.StopId = futureStop.StopId;
                    newStop.StopSequence = futureStop.StopSequence;
                    newStop.StopName = futureStop.StopName;
                    newStop.ShapeDistTraveled = futureStop.ShapeDistTraveled;

                    newStop.AimedArrivalDate = lastArrivalDate;
                    newStop.ExpectedArrivalDate = lastArrivalDate;

                    stopMonitoring.Add(newStop);
                }
            }
        }
    }
    
    private async Task<IList<RawStopMonitoring>> FetchStopDistanceAsync(IList<RawStopMonitoring> stopMonitoringList)
    {
        // An empty list is returned as is, without the StopSequence sort.
        if (!stopMonitoringList.Any()) return stopMonitoringList;

        RawStopMonitoring first = stopMonitoringList.First();
        await using var repo = DataContextFactory.Create(nameof(FetchStopDistanceAsync));
        // The shape and the base position both come from the first row in repository order, before
        // the sort.
        var shapeInfo = await repo.LoadShapeInfoAsync(first.VehicleLabel, first.RouteId);
        List<ShapePoint> shapeInfoPoints = shapeInfo.Select(x => new ShapePoint(x.Latitude, x.Longitude, x.Distance)).ToList();

        // Position along the shape of the first row's stop coordinates. Every row's remaining
        // distance is measured from this point.
        double vehicleDistanceToShape = DistanceHelper.GetShapePointDistance(new ShapePoint(first.StopLatitude, first.StopLongitude, null), shapeInfoPoints);

        foreach (RawStopMonitoring raw in stopMonitoringList)
        {
            // Example: a ShapeDistTraveled of 1520.6 against a base of 300 gives 1220.6, stored as
            // 1221. A negative result is stored as 0, and a null ShapeDistTraveled stays null
            // because both comparisons are false for null.
            double? remainingDistance = raw.ShapeDistTraveled - vehicleDistanceToShape;
            if (remainingDistance < 0) remainingDistance = 0;
            raw.RemainingDistance = remainingDistance > 0 ? Math.Round(remainingDistance.Value) : remainingDistance;
        }

        return stopMonitoringList.OrderBy(x => x.StopSequence).ToList();
    }

    private static RawStopMonitoring? GetSampleStop(IList<RawStopMonitoring> stopMonitoring, string tripId)
    {
        // With no rows, the cached stop for the requested trip is used. It is handed out as a
        // clone, so changes made through the result don't reach the cache.
        if (stopMonitoring == null || stopMonitoring.Count <= 0)
        {
            if (!TripState.TryGetValue(tripId, out RawStopMonitoring? stop))
            {
                return null;
            }

            return stop.Clone();
        }

        RawStopMonitoring sampleStop = stopMonitoring.Last();
        // The row itself, not a copy, is cached under its own TripId, so later changes to that
        // row, such as RemainingDistance, show in the cache.
        TripState.AddOrUpdate(sampleStop.TripId, sampleStop, (_, _) => sampleStop);

        return sampleStop;
    }

    private void CleanupTripState(IList<RawStopMonitoring> stops)
    {
        // Other trips, which may never be asked for again, follow the same rule, timed by their
        // scheduled last arrival plus the delay of their cached stop.
        string? currentTripId = stops.LastOrDefault()?.TripId;
        // Enumerating a ConcurrentDictionary while removing from it is allowed and does not throw.
        foreach (var (tripId, cached) in TripState)
        {
            // Applies the cached stop's delay to the trip's destination time: a destination at
            // 11:00 with aimed 10:30 and expected 10:34 gives 11:04.
            DateTimeOffset lastArrival = cached.DestinationArrivalDate + (cached.ExpectedArrivalDate - cached.AimedArrivalDate);
            // The trip being served is skipped here and judged below by its own last row instead.
            if (tripId != currentTripId && DateTimeHelper.GetCurrentMinuteDifferenceOnTimezone(lastArrival, _settings.TimeZoneInfo) < -10)
            {
                TripState.TryRemove(tripId, out _);
            }
        }

        // With no rows there is no current trip id, so the loop above has already checked every
        // cached trip, including the requested one.
        if (stops.Count == 0)
        {
            return;
        }

        RawStopMonitoring lastStop = stops.Last();
        int diff = DateTimeHelper.GetCurrentMinuteDifferenceOnTimezone(lastStop.ExpectedArrivalDate, _settings.TimeZoneInfo);
        if (diff < -10)
        {
            TripState.TryRemove(lastStop.TripId, out _);
        }
    }
}
