// A caller of the library: it hands in the connection string, the registry and the settings,
// builds the factory and the services, and runs a few jobs against PostgreSQL.
using System.Xml.Serialization;
using Microsoft.Extensions.Logging.Abstractions;
using Prireto.Common.DataAccess.Interfaces;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services;
using Prireto.Integration.NDOV.Domain.TimeTable;
using Prireto.Integration.NDOV.Interfaces;
using Prireto.Integration.NDOV.Model;
using Prireto.Integration.NDOV.Model.Xml;

// The connection string comes from the NDOV_CONNECTION environment variable and falls back to a
// local PostgreSQL default when that variable is unset.
var connectionString = Environment.GetEnvironmentVariable("NDOV_CONNECTION") ?? "Host=localhost;Username=postgres;Password=postgres;Database=postgres";
// The nested initializers assign into the Database and DataRetention objects that the settings
// classes already create, rather than replacing them. The time zone here also decides which date
// counts as today below.
var settings = new NdovServicesSettings { TimeZoneInfo = "Europe/Amsterdam", Database = { DataRetention = { MaxDataAgeMonths = 6 } } };
var loggerFactory = NullLoggerFactory.Instance;

// One factory is shared by every service built below, so all of them use the same connection
// string and registry.
var factory = new NdovDataContextFactory(new ConnectionStringProvider(connectionString), new DataContextRegistry(), loggerFactory);
var management = new NdovDataManagementServices(factory, new SettingsProvider(settings), loggerFactory);
var write = new NdovDataWriteServices(factory, loggerFactory);
var read = new NdovDataReadServices(factory, new SettingsProvider(settings), loggerFactory);
var state = new NdovDataStateServices(factory, loggerFactory);

Console.WriteLine($"Database: {factory.GetReadableConnectionString()}");
// This is called before any of the writes below.
management.CreateAllStructures();

// The timetable: the agency and lines as the caller knows them, the rest from NeTEx.
await using (var file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "netex-sample.xml")))
{
    // A one-element list: the timetable methods take a list of DataObjects, so further files could
    // be added as more entries.
    IReadOnlyList<DataObjects> timetable = [((PublicationDelivery)new XmlSerializer(typeof(PublicationDelivery)).Deserialize(file)!).DataObjects];
    // The agency and lines are written by hand. Each Line.Id is the line planning number that the
    // KV6 messages below carry as LinePlanningNumber.
    await write.SaveAgencyAsync(new Agency { Id = "QBUZZ", Name = "Qbuzz" });
    await write.SaveLinesAsync([
        new Line { Id = "g501", AgencyId = "QBUZZ", PublicNumber = "501", Name = "Hoofdstation - Noorderplantsoen" },
        new Line { Id = "g502", AgencyId = "QBUZZ", PublicNumber = "502", Name = "Grote Markt - Kardinge" }]);
    await write.SaveRoutesAsync(timetable);
    await write.SaveStopsAsync(timetable);
    await write.SaveBlocksAsync(timetable);
    await write.SaveVehicleTypesAsync(timetable);
    await write.SaveJourneysAsync(timetable);
    await write.SaveJourneyPatternsAsync(timetable);
    await write.SaveDestinationDisplaysAsync(timetable);
    await write.SaveShapesAsync(timetable);
    await write.SaveStopTimesAsync(timetable);
    await write.RunInitialScriptsAsync();
}

// Two buses today: 4012 has just left the first stop of journey 1001, 4020 is at the first stop of 2001.
var today = DateOnly.FromDateTime(TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, settings.TimeZoneInfo));
// Builds one KV6 message with a fixed data owner, vehicle source and punctuality of 60. The x and
// y arguments go into RDX and RDY, and OperatingDay comes from today as captured above.
Kv6PosInfo Position(string vehicle, string line, int journey, string messageType, string stop, double x, double y) => new()
{
    DataOwnerCode = DataOwnerCode.QBUZZ, LinePlanningNumber = line, OperatingDay = today, JourneyNumber = journey, MessageType = messageType,
    Source = MessageSource.VEHICLE, UserStopCode = stop, VehicleNumber = vehicle, Punctuality = 60, RDX = x, RDY = y, Timestamp = DateTime.UtcNow
};
// Both messages are saved in one call under the source label "example"; only the Success flag of
// the response is printed.
var saved = await write.SaveKv6PosInfoListAsync([
    Position("4012", "g501", 1001, "DEPARTURE", "10001", 233780, 581530),
    Position("4020", "g502", 2001, "ARRIVAL", "10003", 234050, 582050)], "example");
Console.WriteLine($"KV6 saved: {saved.Success}");

// The same rules dictionary, with one key mapped to an empty string, is handed to both reads below
// that take rules.
var rules = new Dictionary<string, string> { ["Groningen, "] = "" };
Console.WriteLine("Lines: " + string.Join(", ", (await read.LoadLinesAsync()).Select(l => $"{l.Id} {l.Name}")));
Console.WriteLine("Destinations of g501: " + string.Join(", ", (await read.LoadRouteDestinationsAsync(rules, "g501")).Select(d => d.StopName)));
foreach (var vehicle in await read.LoadVehiclePositionsAsync())
{
    Console.WriteLine($"Vehicle {vehicle.VehicleLabel} on trip {vehicle.TripId} of {vehicle.RouteId} at {vehicle.Location.Latitude:F5}, {vehicle.Location.Longitude:F5}");
}
// Asks for journey 1001 of QBUZZ as served by vehicle 4012, the same pair sent in the first KV6
// message.
foreach (var stop in await read.LoadRawStopMonitoringListAsync(rules, "QBUZZ", "1001", "4012"))
{
    Console.WriteLine($"  {stop.StopName}: aimed {stop.AimedArrivalDate:HH:mm}, expected {stop.ExpectedArrivalDate:HH:mm}, {stop.RemainingDistance} m to go");
}
// new TimeSpan(8, 4, 0) is 08:04:00, used with stop 10003 and line g501.
foreach (var connection in await read.LoadConnectionRoutesAsync("10003", "g501", new TimeSpan(8, 4, 0)))
{
    Console.WriteLine($"Connection at Grote Markt: line {connection.RouteId} trip {connection.TripId} at {connection.AimedDepartureTime}");
}
// The next line converts Value to a state twice and prints LastOnline in the universal sortable
// "u" format.
var vehicleState = state.GetLatestOnAndOffPosInfoByVehicleNo("4012");
Console.WriteLine($"State of 4012: {vehicleState.Value!.ToNdovState().State} since {vehicleState.Value!.ToNdovState().LastOnline:u}");

internal class ConnectionStringProvider(string connectionString) : IConnectionStringProvider
{
    public string GetConnectionString() => connectionString;
}

/// <summary>
/// Declares no members of its own.
/// </summary>
internal class DataContextRegistry : IDataContextRegistry;

internal class SettingsProvider(NdovServicesSettings settings) : INdovServicesSettingsProvider
{
    public NdovServicesSettings Get() => settings;
}
