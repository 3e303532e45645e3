/*
 * Each public method flattens every frame of every DataObjects entry, including frames nested in
 * composite frames, and maps one kind of NeTEx element to one row type as an async sequence.
 * Methods that follow references first build id dictionaries with ById, which keeps the first
 * object of each id, and look up refs with Resolve, which yields null for a missing or unknown
 * ref. A broken chain of refs therefore gives an empty string or null in the row rather than an
 * exception. Journey patterns feed three outputs: their own rows, their shape points through
 * ShapeOf, and, through StopsOf, the stop sequence and shape distance that ToStopTimes needs.
 */
using System.Globalization;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Helper;
using Prireto.Integration.NDOV.Model.Xml;

namespace Prireto.Integration.NDOV.DataAccess.Extensions;

/// <summary>
/// Turns NeTEx data objects into timetable rows. References are resolved by id across all frames
/// of all data objects, so an object may refer to one in another frame or file.
/// </summary>
public static class DataObjectsExtensions
{
    /// <summary>
    /// Route Id is the line's PrivateCode and the agency is the first segment of the line's NeTEx
    /// id, so "QBUZZ:Line:g501" gives QBUZZ. Lines are not deduplicated here, so a line found in
    /// two frames gives two rows.
    /// </summary>
    public static IAsyncEnumerable<Route> ToRoutes(this IReadOnlyList<DataObjects> dataObjects) =>
        dataObjects.Frames()
            .SelectMany(frame => frame.Lines)
            .Select(line => new Route
            {
                Id = line.PrivateCode,
                AgencyId = AgencyOf(line.Id),
                ShortName = line.PublicCode,
                LongName = line.Name,
                Type = line.TransportMode,
                Color = line.Presentation?.Colour,
                TextColor = line.Presentation?.TextColour
            })
            .ToAsyncEnumerable();

    public static IAsyncEnumerable<Stop> ToStops(this IReadOnlyList<DataObjects> dataObjects) =>
        dataObjects.Frames()
            .SelectMany(frame => frame.ScheduledStopPoints)
            .Select(stopPoint =>
            {
                // Pos is handed to CoordinateHelper.Transform as it stands, in the same "x y" text
                // form that ToShapes builds for its points. A Version that is not an integer makes
                // int.Parse throw during enumeration.
                var (latitude, longitude) = CoordinateHelper.Transform(stopPoint.Location.Pos);
                return new Stop
                {
                    Id = stopPoint.Id,
                    UserStopCode = stopPoint.PrivateCode,
                    Name = stopPoint.Name,
                    Latitude = latitude,
                    Longitude = longitude,
                    Version = int.Parse(stopPoint.Version, CultureInfo.InvariantCulture)
                };
            })
            .ToAsyncEnumerable();

    /// <summary>
    /// The name falls back to the block's PrivateCode, then to an empty string.
    /// </summary>
    public static IAsyncEnumerable<Block> ToBlocks(this IReadOnlyList<DataObjects> dataObjects) =>
        dataObjects.Frames()
            .SelectMany(frame => frame.Blocks)
            .Select(block => new Block { Id = block.Id, Name = block.Name ?? block.PrivateCode ?? string.Empty })
            .ToAsyncEnumerable();

    public static IAsyncEnumerable<VehicleType> ToVehicleTypes(this IReadOnlyList<DataObjects> dataObjects) =>
        dataObjects.Frames()
            .SelectMany(frame => frame.VehicleTypes)
            .Select(vehicleType => new VehicleType
            {
                Id = vehicleType.Id,
                Name = vehicleType.Name,
                ShortName = vehicleType.ShortName,
                Description = vehicleType.Description
            })
            .ToAsyncEnumerable();

    public static IAsyncEnumerable<DestinationDisplay> ToDestinationDisplays(this IReadOnlyList<DataObjects> dataObjects) =>
        dataObjects.Frames()
            .SelectMany(frame => frame.DestinationDisplays)
            .Select(display => new DestinationDisplay { Id = display.Id, Name = display.Name, FrontText = display.FrontText })
            .ToAsyncEnumerable();

    public static IAsyncEnumerable<JourneyPattern> ToJourneyPatterns(this IReadOnlyList<DataObjects> dataObjects)
    {
        var frames = dataObjects.Frames().ToList();
        // These dictionaries are built when the method is called; the rows themselves are produced
        // only when the sequence is enumerated.
        var lines = ById(frames.SelectMany(frame => frame.Lines), line => line.Id);
        var routes = ById(frames.SelectMany(frame => frame.Routes), route => route.Id);

        return frames
            .SelectMany(frame => frame.JourneyPatterns)
            .Select(pattern =>
            {
                // The line planning number is reached as pattern → route → line. If the route is
                // unknown, both RouteId and Direction become empty strings.
                var route = routes.Resolve(pattern.RouteRef);
                return new JourneyPattern
                {
                    Id = pattern.Id,
                    RouteId = lines.Resolve(route?.LineRef)?.PrivateCode ?? string.Empty,
                    Direction = route?.DirectionType ?? string.Empty,
                    DestinationDisplayId = pattern.DestinationDisplayRef?.Ref
                };
            })
            .ToAsyncEnumerable();
    }

    public static IAsyncEnumerable<Journey> ToJourneys(this IReadOnlyList<DataObjects> dataObjects)
    {
        var frames = dataObjects.Frames().ToList();
        var lines = ById(frames.SelectMany(frame => frame.Lines), line => line.Id);
        var routes = ById(frames.SelectMany(frame => frame.Routes), route => route.Id);
        var patterns = ById(frames.SelectMany(frame => frame.JourneyPatterns), pattern => pattern.Id);
        // Blocks sit in a VehicleScheduleFrame and point at the journeys of a TimetableFrame.
        var blockOfJourney = frames
            .SelectMany(frame => frame.Blocks)
            .SelectMany(block => block.Journeys, (block, journey) => (Journey: journey.Ref, Block: block.Id))
            .DistinctBy(pair => pair.Journey)
            .ToDictionary(pair => pair.Journey, pair => pair.Block);

        // LinePlanningNumber follows journey → pattern → route → line and is empty if any link is
        // missing. BlockId is the first block that lists the journey, because DistinctBy keeps the
        // first pair; a journey in no block gets null.
        return frames
            .SelectMany(frame => frame.VehicleJourneys)
            .Select(journey => new Journey
            {
                Id = journey.Id,
                JourneyNumber = journey.PrivateCode,
                LinePlanningNumber = lines.Resolve(routes.Resolve(patterns.Resolve(journey.ServiceJourneyPatternRef)?.RouteRef)?.LineRef)?.PrivateCode ?? string.Empty,
                AgencyId = AgencyOf(journey.Id),
                JourneyPatternId = journey.ServiceJourneyPatternRef?.Ref ?? string.Empty,
                BlockId = blockOfJourney.GetValueOrDefault(journey.Id),
                VehicleTypeId = journey.VehicleTypeRef?.Ref
            })
            .ToAsyncEnumerable();
    }

    public static IAsyncEnumerable<Shape> ToShapes(this IReadOnlyList<DataObjects> dataObjects)
    {
        var frames = dataObjects.Frames().ToList();
        // Shape rows take the pattern id as their Id, with Sequence counted from 1. A pattern
        // whose links have no positions yields no rows.
        var links = ById(frames.SelectMany(frame => frame.ServiceLinks), link => link.Id);

        return frames
            .SelectMany(frame => frame.JourneyPatterns)
            .SelectMany(pattern => ShapeOf(pattern, links).Points.Select((point, index) =>
            {
                // The point is formatted with the invariant culture so the decimal separator is
                // always '.', whatever the current culture is, which keeps the text parseable by
                // the transform.
                var (latitude, longitude) = CoordinateHelper.Transform(string.Create(CultureInfo.InvariantCulture, $"{point.X} {point.Y}"));
                return new Shape
                {
                    Id = pattern.Id,
                    Sequence = index + 1,
                    Latitude = latitude,
                    Longitude = longitude,
                    DistanceTraveled = point.Distance
                };
            }))
            .ToAsyncEnumerable();
    }

    public static IAsyncEnumerable<StopTime> ToStopTimes(this IReadOnlyList<DataObjects> dataObjects)
    {
        var frames = dataObjects.Frames().ToList();
        var stopPoints = ById(frames.SelectMany(frame => frame.ScheduledStopPoints), stopPoint => stopPoint.Id);
        var links = ById(frames.SelectMany(frame => frame.ServiceLinks), link => link.Id);
        // The stop table of every pattern is computed up front, keyed by pattern id, so each
        // journey on the same pattern reuses it.
        var stopsOfPattern = ById(frames.SelectMany(frame => frame.JourneyPatterns), pattern => pattern.Id)
            .ToDictionary(pair => pair.Key, pair => StopsOf(pair.Value, stopPoints, links));

        return frames
            .SelectMany(frame => frame.VehicleJourneys)
            .SelectMany(journey => StopTimesOf(journey, stopsOfPattern.Resolve(journey.ServiceJourneyPatternRef) ?? []))
            .ToAsyncEnumerable();
    }

    private static IEnumerable<StopTime> StopTimesOf(NetexServiceJourney journey, Dictionary<string, PatternStop> stops)
    {
        foreach (var passingTime in journey.PassingTimes)
        {
            var arrival = TimeOf(passingTime.ArrivalTime, passingTime.ArrivalDayOffset);
            var departure = TimeOf(passingTime.DepartureTime, passingTime.DepartureDayOffset);
            // A passing time is skipped if its stop point is not in the pattern, or if it has
            // neither time. With arrival missing and departure 08:04, both times become 08:04.
            if (stops.Resolve(passingTime.StopPointInJourneyPatternRef) is not { } stop || (arrival ?? departure) is not { } time)
            {
                continue;
            }

            // A stop with only one of the two times uses it for both.
            yield return new StopTime
            {
                TripId = journey.Id,
                StopSequence = stop.Sequence,
                StopId = stop.UserStopCode,
                ArrivalTime = arrival ?? time,
                DepartureTime = departure ?? time,
                ShapeDistTraveled = stop.ShapeDistance
            };
        }
    }

    /// <summary>
    /// The stop points of a pattern by id, numbered in order, with the shape distance at each: 0 at
    /// the first, and at stop point n + 1 the distance at the end of link n.
    /// </summary>
    private static Dictionary<string, PatternStop> StopsOf(
        NetexServiceJourneyPattern pattern,
        Dictionary<string, NetexScheduledStopPoint> stopPoints,
        Dictionary<string, NetexServiceLink> links)
    {
        // For example, three stops on two links ending at 350 m and 900 m get distances 0, 350 and
        // 900. A fourth stop with only two links gets null. A stop point that does not resolve
        // gets an empty user stop code. Point ids within a pattern must be distinct, or
        // ToDictionary throws.
        var linkEnds = ShapeOf(pattern, links).LinkEnds;
        return pattern.PointsInSequence
            .OrderBy(point => point.Order)
            .Select((point, index) => (point.Id, Stop: new PatternStop(
                index + 1,
                stopPoints.Resolve(point.ScheduledStopPointRef)?.PrivateCode ?? string.Empty,
                index == 0 ? 0 : index <= linkEnds.Count ? linkEnds[index - 1] : null)))
            .ToDictionary(pair => pair.Id, pair => pair.Stop);
    }

    /// <summary>
    /// The Rijksdriehoek points of a pattern's shape, the polylines of its links joined in order
    /// without repeating a point where one link starts at the end of the previous, with the
    /// distance in metres from the first point; and the distance at the end of each link.
    /// </summary>
    private static (List<(double X, double Y, double Distance)> Points, List<double> LinkEnds) ShapeOf(
        NetexServiceJourneyPattern pattern,
        Dictionary<string, NetexServiceLink> links)
    {
        var points = new List<(double X, double Y, double Distance)>();
        var linkEnds = new List<double>();
        foreach (var linkInPattern in pattern.LinksInSequence.OrderBy(link => link.Order))
        {
            // An unknown link, or one without a projection or line string, contributes no points.
            // It still adds an entry to linkEnds below, so linkEnds stays aligned with the link
            // order.
            var posList = links.Resolve(linkInPattern.ServiceLinkRef)?.Projections.FirstOrDefault()?.LineString?.PosList ?? string.Empty;
            // Splitting on a null separator splits on any whitespace, so the text reads as x y x y
            // …. An odd trailing value is ignored by the loop condition.
            var values = posList
                .Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)
                .Select(value => double.Parse(value, CultureInfo.InvariantCulture))
                .ToList();
            for (var i = 0; i + 1 < values.Count; i += 2)
            {
                var (x, y) = (values[i], values[i + 1]);
                if (points.Count == 0)
                {
                    // The very first point of the shape starts the distance at 0.
                    points.Add((x, y, 0));
                    continue;
                }

                var last = points[^1];
                // A point equal to the previous one, such as a link starting where the last one
                // ended, is dropped. A step from (0,0) to (300,400) adds 500 m.
                if (x != last.X || y != last.Y)
                {
                    points.Add((x, y, last.Distance + double.Hypot(x - last.X, y - last.Y)));
                }
            }

            // The distance reached so far is recorded, or 0 if no point exists yet.
            linkEnds.Add(points.Count == 0 ? 0 : points[^1].Distance);
        }

        return (points, linkEnds);
    }

    /// <summary>
    /// A NeTEx time of day ("hh:mm:ss") as a span past midnight of the operating day, so 00:05 with
    /// day offset 1 is 24:05.
    /// </summary>
    private static TimeSpan? TimeOf(string? timeOfDay, int dayOffset) =>
        timeOfDay is null ? null : TimeSpan.Parse(timeOfDay, CultureInfo.InvariantCulture) + TimeSpan.FromDays(dayOffset);

    /// <summary>
    /// Only frames directly in an entry and frames one level inside its composite frames are
    /// included.
    /// </summary>
    private static IEnumerable<NetexFrame> Frames(this IReadOnlyList<DataObjects> dataObjects) =>
        dataObjects.SelectMany(item => item.Frames.Concat(item.CompositeFrames.SelectMany(composite => composite.Frames)));

    /// <summary>
    /// DistinctBy keeps the first item of each id, so ToDictionary does not throw on duplicate ids
    /// across frames.
    /// </summary>
    private static Dictionary<string, T> ById<T>(IEnumerable<T> items, Func<T, string> id) =>
        items.DistinctBy(id).ToDictionary(id);

    /// <summary>
    /// A null reference and an id absent from the dictionary both yield null.
    /// </summary>
    private static T? Resolve<T>(this Dictionary<string, T> items, NetexRef? reference) where T : class =>
        reference is null ? null : items.GetValueOrDefault(reference.Ref);

    /// <summary>
    /// The data owner code, the first segment of a Dutch NeTEx id such as "QBUZZ:Line:g501".
    /// </summary>
    private static string AgencyOf(string id) => id.Split(':')[0];

    /// <summary>
    /// ShapeDistance is null when the stop lies past the last link of the pattern.
    /// </summary>
    private sealed record PatternStop(int Sequence, string UserStopCode, double? ShapeDistance);
}
