namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// The position of an active vehicle with the trip, line and stop it is on.
/// </summary>
public record VehiclePosition(string AgencyId, string? VehicleLabel, Location Location, DateTime? Timestamp, bool IsActive, string? TripId, string? RouteId, string? RouteType, string? StopId);
