/*
 * Integration tests that deserialize a NeTEx sample file, write it through the write service's
 * save methods into a test database, and check tables and views with SQL. The fixture loads the
 * sample once when it is built, and all tests in the class share that database, so each test
 * either reloads the sample or ends by saving it again. Several checks expect a second save to
 * replace earlier rows rather than add to them.
 */
using System.Xml.Serialization;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Domain.TimeTable;
using Prireto.Integration.NDOV.Model.Xml;

namespace NdovDataAccess.Tests;

/// <summary>
/// A database holding the NeTEx sample, saved as a caller saves a timetable.
/// </summary>
public class TimetableFixture : DatabaseFixture
{
    /// <summary>
    /// xUnit builds fixtures through a synchronous constructor, so the async load is blocked on
    /// here.
    /// </summary>
    public TimetableFixture() => LoadAsync([Sample()]).GetAwaiter().GetResult();

    /// <summary>
    /// Reads the file from the working directory on every call, so each caller gets a freshly
    /// deserialized object graph.
    /// </summary>
    public static DataObjects Sample() =>
        ((PublicationDelivery)new XmlSerializer(typeof(PublicationDelivery)).Deserialize(File.OpenRead("netex-sample.xml"))!).DataObjects;

    public async Task LoadAsync(IReadOnlyList<DataObjects> timetable)
    {
        var write = Write;
        // The agency and the four line ids are saved before any timetable data, and each save must
        // report Success or the assertion fails the whole load.
        Assert.True((await write.SaveAgencyAsync(new Agency { Id = "QBUZZ", Name = "Qbuzz" })).Success);
        Assert.True((await write.SaveLinesAsync([new Line { Id = "g502" }, new Line { Id = "10" }, new Line { Id = "2" }, new Line { Id = "g501" }])).Success);
        // These run one after another in this fixed order, each receiving the whole list of
        // DataObjects, and the initial scripts run only after all of them.
        foreach (var save in new[] { write.SaveRoutesAsync, write.SaveStopsAsync, write.SaveBlocksAsync, write.SaveVehicleTypesAsync, write.SaveJourneysAsync,
                     write.SaveJourneyPatternsAsync, write.SaveDestinationDisplaysAsync, write.SaveShapesAsync, write.SaveStopTimesAsync })
        {
            Assert.True((await save(timetable)).Success);
        }
        await write.RunInitialScriptsAsync();
    }
}

public class TimetableTests(TimetableFixture db) : IClassFixture<TimetableFixture>
{
    /// <summary>
    /// Twelve counts joined by spaces: route, stop, block, vehicle type, journey, journey pattern,
    /// destination display, shape, stop time, then trip_stop_info, route_destinations and
    /// trip_stops_with_destinations. Shape counts distinct ids because it stores one row per point.
    /// </summary>
    private const string Counts = """
        SELECT concat_ws(' ', (SELECT count(*) FROM ndov.route), (SELECT count(*) FROM ndov.stop), (SELECT count(*) FROM ndov.block),
            (SELECT count(*) FROM ndov.vehicle_type), (SELECT count(*) FROM ndov.journey), (SELECT count(*) FROM ndov.journey_pattern),
            (SELECT count(*) FROM ndov.destination_display), (SELECT count(DISTINCT id) FROM ndov.shape), (SELECT count(*) FROM ndov.stop_time),
            (SELECT count(*) FROM ndov.trip_stop_info), (SELECT count(*) FROM ndov.route_destinations), (SELECT count(*) FROM ndov.trip_stops_with_destinations))
        """;

    [Fact]
    public async Task SaveTimetable_FillsEveryTableAndView_AndReplacesItWhenSavedAgain()
    {
        await db.LoadAsync([TimetableFixture.Sample()]);
        // For example, 6 stops, 5 journeys and 18 stop times, with the same 18 rows in both
        // trip-stop relations.
        Assert.Equal("2 6 2 2 5 4 4 4 18 18 5 18", db.Scalar(Counts));

        // A second load plus a concurrent script run must leave identical counts, so saving again
        // replaces the data rather than duplicating it.
        await db.LoadAsync([TimetableFixture.Sample()]);
        await db.Write.RunInitialScriptsAsync(isConcurrent: true);
        Assert.Equal("2 6 2 2 5 4 4 4 18 18 5 18", db.Scalar(Counts));
    }

    [Fact]
    public async Task SaveTimetable_ResolvesReferencesTimesAndDistances()
    {
        await db.LoadAsync([TimetableFixture.Sample()]);

        // The block of a journey is found in another frame, the VehicleScheduleFrame.
        Assert.Equal("QBUZZ:Block:5001 g501 1001 outbound", db.Scalar(
            "SELECT concat_ws(' ', j.block_id, j.line_planning_number, j.journey_number, p.direction) FROM ndov.journey j JOIN ndov.journey_pattern p ON p.id = j.journey_pattern_id WHERE j.id = 'QBUZZ:ServiceJourney:g501-1001'"));
        // A passing time after midnight stays past 24:00.
        Assert.Equal(new TimeSpan(1, 0, 5, 0), db.Scalar("SELECT max(arrival_time) FROM ndov.stop_time WHERE trip_id = 'QBUZZ:ServiceJourney:g501-1003'"));
        // Each stop lies on its pattern's shape at the distance travelled to it, which grows along the journey.
        Assert.Equal(0L, db.Scalar("""
            SELECT count(*) FROM ndov.stop_time t JOIN ndov.journey j ON j.id = t.trip_id JOIN ndov.stop s ON s.user_stop_code = t.stop_id
            WHERE NOT EXISTS (SELECT 1 FROM ndov.shape p WHERE p.id = j.journey_pattern_id AND abs(p.distance_traveled - t.shape_dist_traveled) < 0.01
                                AND abs(p.latitude - s.latitude) < 1e-6 AND abs(p.longitude - s.longitude) < 1e-6)
            """));
        // Distances are rounded to one decimal and ordered by stop sequence, so the first stop
        // starts at 0.0 and later stops grow.
        Assert.Equal("0.0 344.6 594.6 1250.2", db.Scalar("SELECT string_agg(round(shape_dist_traveled::numeric, 1)::text, ' ' ORDER BY stop_sequence) FROM ndov.stop_time WHERE trip_id = 'QBUZZ:ServiceJourney:g501-1001'"));
    }

    [Fact]
    public async Task SaveAgencyConcessionsAndLines()
    {
        var write = db.Write;
        await write.SaveAgencyAsync(new Agency { Id = "ARR", Name = "Arriva" });
        // The query expects the second name, so saving an existing agency id updates it.
        await write.SaveAgencyAsync(new Agency { Id = "ARR", Name = "Arriva Nederland" });
        await write.SaveConcessionsAsync([new Concession { Id = "GD", Name = "Groningen Drenthe", AgencyId = "QBUZZ" }, new Concession { Id = "X", Name = "X", AgencyId = "ARR" }]);
        // Only GD remains afterward and X is gone, so each concession save replaces the whole set.
        await write.SaveConcessionsAsync([new Concession { Id = "GD", Name = "Groningen Drenthe", AgencyId = "QBUZZ" }]);
        await write.SaveLinesAsync([new Line { Id = "g501", AgencyId = "QBUZZ", PublicNumber = "501", Name = "Hoofdstation - Noorderplantsoen" }]);

        Assert.Equal("Arriva Nederland GD g501 501", db.Scalar(
            "SELECT concat_ws(' ', (SELECT name FROM ndov.agency WHERE id = 'ARR'), (SELECT string_agg(id, ',') FROM ndov.concession), (SELECT string_agg(id || ' ' || public_number, ',') FROM ndov.line))"));
        // Reloads the sample after the checks.
        await db.LoadAsync([TimetableFixture.Sample()]);
    }

    [Fact]
    public async Task StopCache_HoldsTheNewestVersionOfEachStopCode()
    {
        // Both stop points share the private code Gn01 but differ in version and name.
        NetexScheduledStopPoint Stop(string version, string name) => new() { Id = "QBUZZ:ScheduledStopPoint:Gn01-" + version, Version = version, Name = name, PrivateCode = "Gn01", Location = { Pos = "233780 581530" } };
        var extra = new DataObjects { Frames = [new NetexServiceFrame { ScheduledStopPoints = [Stop("2", "Groningen, Station"), Stop("1", "Groningen, Stationsplein")] }] };
        var cache = new Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services.NdovStopCacheServices(db.Factory, Microsoft.Extensions.Logging.Abstractions.NullLoggerFactory.Instance);

        await cache.InitializeAsync();
        // The sample holds six stops.
        Assert.Equal(6, cache.Stops.Count);

        // The two extra versions add only one stop code, giving 7. Version 2's name wins even
        // though it is listed first. The lookup uses GN01 while the private code is Gn01, so the
        // lookup still matches despite the different case.
        await db.Write.SaveStopsAsync([TimetableFixture.Sample(), extra]);
        await cache.RefreshAsync();
        Assert.Equal(7, cache.Stops.Count);
        Assert.Equal("Groningen, Station", cache.Stops["GN01"].Name);
        // Saves the sample's stops alone again after the checks.
        await db.Write.SaveStopsAsync([TimetableFixture.Sample()]);
    }
}
