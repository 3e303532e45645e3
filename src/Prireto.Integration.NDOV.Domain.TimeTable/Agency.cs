namespace Prireto.Integration.NDOV.Domain.TimeTable;

/// <summary>
/// An operator (table agency); Id is its data owner code, the agency_id of the reads.
/// </summary>
public class Agency
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
