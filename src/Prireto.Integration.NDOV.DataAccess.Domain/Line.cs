namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// A line as the caller lists it (table line); Id is the line planning number.
/// </summary>
public class Line
{
    public string Id { get; set; } = string.Empty;
    public string AgencyId { get; set; } = string.Empty;
    public string PublicNumber { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
