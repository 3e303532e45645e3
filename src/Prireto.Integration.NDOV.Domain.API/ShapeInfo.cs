namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// One point of the shape of the journey a vehicle is on, with the distance travelled along it.
/// </summary>
public record ShapeInfo(string AgencyId, string TripId, int Sequence, double? Distance, double Latitude, double Longitude);
