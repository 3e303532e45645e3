using Prireto.Integration.NDOV.Model;
using Prireto.Integration.NDOV.Model.Csv;
using static NdovDataAccess.Tests.LiveFeedTests;

namespace NdovDataAccess.Tests;

/// <summary>
/// The sample timetable with vehicle 4012 just left the first stop of journey 1001 on tomorrow's
/// operating day, a minute late, and a KV8 prediction for its third stop.
/// </summary>
public class ReadFixture : TimetableFixture
{
    public static readonly DateOnly Day = DateOnly.FromDateTime(TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Europe/Amsterdam")).AddDays(1);

    public ReadFixture()
    {
        Assert.True(Write.SaveKv6PosInfoListAsync([Kv6("4012", 1001, "DEPARTURE", DateTime.UtcNow, "10001", 233780, 581530, Day)], "2026-12").GetAwaiter().GetResult().Success);
        var pass = Kv8(1001, 3, "10003", new TimeSpan(8, 7, 0));
        pass.OperationDate = Day;
        // A connecting departure of line g502 today, two minutes late.
        var connection = Kv8(2001, 1, "10003", new TimeSpan(8, 12, 0));
        connection.LinePlanningNumber = "g502";
        connection.TargetDepartureTime = new TimeSpan(8, 10, 0);
        connection.OperationDate = DateOnly.FromDateTime(TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Europe/Amsterdam"));
        Assert.True(Write.SaveKv8DatedPassTimeAsync([pass, connection]).GetAwaiter().GetResult().Success);
    }
}

public class ReadTests(ReadFixture db) : IClassFixture<ReadFixture>
{
    private static readonly Dictionary<string, string> Rules = new() { ["Groningen, "] = "" };

    private static DateTimeOffset At(int hour, int minute) => new(ReadFixture.Day.ToDateTime(new TimeOnly(hour, minute)), TimeZoneInfo.FindSystemTimeZoneById("Europe/Amsterdam").GetUtcOffset(ReadFixture.Day.ToDateTime(new TimeOnly(hour, minute))));

    [Fact]
    public async Task LoadLines_NumbersFirst()
    {
        Assert.Equal(["2", "10", "g501", "g502"], (await db.Read.LoadLinesAsync()).Select(x => x.Id));
    }

    [Fact]
    public async Task LoadRouteDestinations_TheLastStopsOfTheLine()
    {
        var destinations = await db.Read.LoadRouteDestinationsAsync(Rules, "g501");

        Assert.Equal(["10001 - Hoofdstation", "10004 - Noorderplantsoen"], destinations.Select(x => x.StopName));
    }

    [Fact]
    public async Task LoadTripStopInfos_TheStopsOfTheJourney()
    {
        var stops = await db.Read.LoadTripStopInfosAsync(Rules, "1001");

        Assert.Equal(["10001 - Hoofdstation", "10002 - Zuiderdiep", "10003 - Grote Markt", "10004 - Noorderplantsoen"], stops.Select(x => x.StopName));
    }

    [Fact]
    public async Task LoadTripStopInfosByLineAndAllLines()
    {
        var byLine = await db.Read.LoadTripStopInfosByLineAsync(Rules, "g502");
        var all = await db.Read.LoadTripStopInfosByAllLinesAsync(Rules);

        Assert.Equal(["10003 - Grote Markt", "10005 - Damsterdiep", "10006 - Kardinge"], byLine.Select(x => x.StopName));
        Assert.Equal(["10001", "10002", "10003", "10004", "10005", "10006"], all.Select(x => x.StopId));
        Assert.All(all, x => Assert.Contains(x.Direction, new[] { "outbound", "inbound" }));
    }

    [Fact]
    public async Task LoadVehiclePositions_AllAndOne()
    {
        var all = await db.Read.LoadVehiclePositionsAsync();
        var one = Assert.Single(await db.Read.LoadVehiclePositionsAsync("4012"));

        Assert.Contains(all, x => x.VehicleLabel == "4012");
        Assert.Equal(("QBUZZ", "1001", "g501", "bus", "10001"), (one.AgencyId, one.TripId, one.RouteId, one.RouteType, one.StopId));
        Assert.Equal(53.21, one.Location.Latitude, 2);
        Assert.Empty(await db.Read.LoadVehiclePositionsAsync("9999"));
    }

    [Fact]
    public async Task LoadRawStopMonitoring_LiveStopsWithRemainingDistances()
    {
        var stops = await db.Read.LoadRawStopMonitoringListAsync(Rules, "QBUZZ", "1001", "4012");

        Assert.Equal(["10002", "10003", "10004"], stops.Select(x => x.StopId));
        Assert.All(stops, x => Assert.True(x.IsRealtime));
        // Aimed plus the vehicle's minute of delay, or the KV8 prediction where there is one.
        Assert.Equal([At(8, 5), At(8, 7), At(8, 11)], stops.Select(x => x.ExpectedArrivalDate));
        Assert.Equal([At(8, 4), At(8, 4), At(8, 10)], stops.Select(x => x.AimedArrivalDate));
        // Distances count from the first stop in the list, whose own distance is 0.
        Assert.Equal(new double?[] { 0, 250, 906 }, stops.Select(x => x.RemainingDistance));
        Assert.Equal(("Zuiderdiep", "Noorderplantsoen", "Hoofdstation", "DEPARTURE"), (stops[0].StopName, stops[0].DestinationName, stops[0].OriginStopName.Split(", ")[1], stops[0].CurrentStatus));
    }

    [Fact]
    public async Task LoadRawStopMonitoring_FillsScheduledStopsAfterTheLastLiveOne()
    {
        var stops = await db.Read.LoadRawStopMonitoringListAsync(Rules, "QBUZZ", "1001", "4012", "10002");

        Assert.Equal([("10002", true), ("10003", false), ("10004", false)], stops.Select(x => (x.StopId, x.IsRealtime)));
        // The zero gap between 10002 and 10003 counts as one minute; 10004 follows six minutes later.
        Assert.Equal([At(8, 5), At(8, 6), At(8, 12)], stops.Select(x => x.ExpectedArrivalDate));

        // When the trip has no live stops left, the cached stop is filled in the same way.
        await db.Write.SaveKv6PosInfoListAsync([Kv6("4012", 1001, "END", DateTime.UtcNow.AddSeconds(1), "10004", null, null, ReadFixture.Day)], "2026-12");
        var afterEnd = await db.Read.LoadRawStopMonitoringListAsync(Rules, "QBUZZ", "1001", "4012", "10002");
        await db.Write.SaveKv6PosInfoListAsync([Kv6("4012", 1001, "DEPARTURE", DateTime.UtcNow.AddSeconds(2), "10001", 233780, 581530, ReadFixture.Day)], "2026-12");

        Assert.Equal([("10003", At(8, 6)), ("10004", At(8, 12))], afterEnd.Select(x => (x.StopId, x.ExpectedArrivalDate)));

        // A stop called at twice is listed once, and the gap to its second call still counts.
        db.Execute("INSERT INTO ndov.stop_time VALUES ('QBUZZ:ServiceJourney:g501-1001', 5, '10003', '08:15', '08:15'), ('QBUZZ:ServiceJourney:g501-1001', 6, '10005', '08:20', '08:20'); REFRESH MATERIALIZED VIEW ndov.trip_stop_info");
        var looped = await db.Read.LoadRawStopMonitoringListAsync(Rules, "QBUZZ", "1001", "4012", "10002");
        db.Execute("DELETE FROM ndov.stop_time WHERE stop_sequence > 4; REFRESH MATERIALIZED VIEW ndov.trip_stop_info");

        Assert.Equal([("10002", At(8, 5)), ("10003", At(8, 6)), ("10004", At(8, 12)), ("10005", At(8, 22))], looped.Select(x => (x.StopId, x.ExpectedArrivalDate)));

        // The cached stop is the returned live one: moved a day back, as if its trip ended, it is
        // dropped when another trip is asked for, and the trip is no longer filled.
        looped[0].ExpectedArrivalDate = looped[0].AimedArrivalDate = looped[0].DestinationArrivalDate = At(8, 5).AddDays(-1);
        await db.Write.SaveKv6PosInfoListAsync([Kv6("4013", 1002, "DEPARTURE", DateTime.UtcNow, "10004", 233700, 582600, ReadFixture.Day)], "2026-12");
        Assert.NotEmpty(await db.Read.LoadRawStopMonitoringListAsync(Rules, "QBUZZ", "1002", "4013"));
        Assert.Empty(await db.Read.LoadRawStopMonitoringListAsync(Rules, "QBUZZ", "1001", "9999", "10002"));
    }

    [Fact]
    public async Task LoadShapeJourneyStop_ShapeAndStopsOfTheVehicle()
    {
        var journey = await db.Read.LoadShapeJourneyStopAsync(Rules, "g501", "4012");

        Assert.Equal(("QBUZZ", "1001"), (journey!.AgencyId, journey.TripId));
        Assert.Equal(journey.Shapes.Count, journey.Shapes.Select(x => x.Sequence).Distinct().Count());
        Assert.Equal([true, false, false, false], journey.Stops.Select(x => x.HasPassed));
        Assert.Null(await db.Read.LoadShapeJourneyStopAsync(Rules, "g501", "9999"));
    }

    [Fact]
    public async Task LoadConnectionRoutes_NextDepartureOfOtherLines()
    {
        var connection = Assert.Single(await db.Read.LoadConnectionRoutesAsync("10003", "g501", new TimeSpan(8, 5, 0)));

        Assert.Equal(("g502", "2001", new TimeOnly(8, 10), new TimeOnly(8, 12), 120), (connection.RouteId, connection.TripId, connection.AimedDepartureTime, connection.ExpectedDepartureTime, connection.DepartureDelay));
        Assert.Empty(await db.Read.LoadConnectionRoutesAsync("10003", "g501", new TimeSpan(8, 11, 0)));
        // A departure past midnight (24:02 on journey 1003) is read as the time of day.
        Assert.Equal(new TimeOnly(0, 2), Assert.Single(await db.Read.LoadConnectionRoutesAsync("10003", "g502", new TimeSpan(23, 0, 0))).AimedDepartureTime);
    }
}
