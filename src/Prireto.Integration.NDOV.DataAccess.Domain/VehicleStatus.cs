namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// The latest KV6 state of one vehicle (table vehicle_status), refreshed from the KV6 stage table.
/// </summary>
public class VehicleStatus
{
    public string VehicleNumber { get; set; } = string.Empty;
    public string DataOwnerCode { get; set; } = string.Empty;
    public string LinePlanningNumber { get; set; } = string.Empty;
    public DateOnly OperatingDay { get; set; }
    public int JourneyNumber { get; set; }
    public string MessageType { get; set; } = string.Empty;
    public string? UserStopCode { get; set; }
    public int? PassageSequenceNumber { get; set; }
    public int? Punctuality { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public DateTime Timestamp { get; set; }
    public string Version { get; set; } = string.Empty;
    public bool IsActive { get; set; }
}
