namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// A journey of the timetable (table journey); the trip_id of the reads is its journey number.
/// </summary>
public class Journey
{
    public string Id { get; set; } = string.Empty;
    public string JourneyNumber { get; set; } = string.Empty;
    public string LinePlanningNumber { get; set; } = string.Empty;
    public string AgencyId { get; set; } = string.Empty;
    public string JourneyPatternId { get; set; } = string.Empty;
    public string? BlockId { get; set; }
    public string? VehicleTypeId { get; set; }
}
