namespace Prireto.Integration.NDOV.Domain.TimeTable;

/// <summary>
/// A concession area an agency runs (table concession).
/// </summary>
public class Concession
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string AgencyId { get; set; } = string.Empty;
}
