namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// A stop of the journey a vehicle is on, and whether the vehicle has passed it.
/// </summary>
public class ShapeStopInfo
{
    public string StopId { get; set; } = string.Empty;
    public string StopName { get; set; } = string.Empty;
    public int Sequence { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public bool HasPassed { get; set; }
}
