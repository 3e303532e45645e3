namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// A line of the timetable (table route); Id is the line planning number, the route_id of the reads.
/// </summary>
public class Route
{
    public string Id { get; set; } = string.Empty;
    public string AgencyId { get; set; } = string.Empty;
    public string ShortName { get; set; } = string.Empty;
    public string LongName { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string? Color { get; set; }
    public string? TextColor { get; set; }
}
