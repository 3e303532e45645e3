namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// A vehicle type of the timetable (table vehicle_type).
/// </summary>
public class VehicleType
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? ShortName { get; set; }
    public string? Description { get; set; }
}
