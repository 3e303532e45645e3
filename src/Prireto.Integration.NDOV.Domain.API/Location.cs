namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// A WGS84 position in degrees.
/// </summary>
public record Location(double Latitude, double Longitude);
