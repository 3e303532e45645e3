namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// A stop served by a line, with its direction.
/// </summary>
public class StopByRoute
{
    public string StopId { get; set; } = string.Empty;
    public string StopName { get; set; } = string.Empty;
    public string Direction { get; set; } = string.Empty;
}
