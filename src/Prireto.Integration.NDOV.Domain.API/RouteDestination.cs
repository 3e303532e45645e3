namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// The last stop of one journey of a line; TripId is the journey number, StopName the label "stop id - name".
/// </summary>
public record RouteDestination(string TripId, string StopId, string StopName);
