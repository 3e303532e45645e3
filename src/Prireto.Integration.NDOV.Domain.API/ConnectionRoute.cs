namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// The next departure of another line at a stop, with aimed and, when known, expected times and delays in seconds.
/// </summary>
public record ConnectionRoute(string RouteId, string RouteName, string RouteType, string TripId, string StopId, int StopSequence, TimeOnly AimedArrivalTime, TimeOnly AimedDepartureTime, TimeOnly? ExpectedArrivalTime, TimeOnly? ExpectedDepartureTime, int? ArrivalDelay, int? DepartureDelay);
