namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// A vehicle block (table block).
/// </summary>
public class Block
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
