namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// One point of the shape of a journey pattern (table shape), with the distance travelled along it in metres.
/// </summary>
public class Shape
{
    public string Id { get; set; } = string.Empty;
    public int Sequence { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double DistanceTraveled { get; set; }
}
