namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// A destination text shown on the vehicle (table destination_display).
/// </summary>
public class DestinationDisplay
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string FrontText { get; set; } = string.Empty;
}
