namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// The stop pattern journeys follow (table journey_pattern); its shape has the same id.
/// </summary>
public class JourneyPattern
{
    public string Id { get; set; } = string.Empty;
    public string RouteId { get; set; } = string.Empty;
    public string Direction { get; set; } = string.Empty;
    public string? DestinationDisplayId { get; set; }
}
