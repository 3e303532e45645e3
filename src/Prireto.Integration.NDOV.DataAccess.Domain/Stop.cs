namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// A scheduled stop point (table stop); stop_id elsewhere is its user stop code.
/// </summary>
public class Stop
{
    public string Id { get; set; } = string.Empty;
    public string UserStopCode { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public int Version { get; set; }
}
