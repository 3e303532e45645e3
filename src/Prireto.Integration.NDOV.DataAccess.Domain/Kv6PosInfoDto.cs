namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// Stored form of one KV6 position message (table kv6_pos_info), one row per journey of a day.
/// </summary>
public class Kv6PosInfoDto
{
    /// <summary>
    /// The key columns of Kv6PosInfoDtoMap, used as the conflict target of the bulk upsert.
    /// </summary>
    public static string[] PrimaryKeys { get; } = ["data_owner_code", "line_planning_number", "operating_day", "journey_number", "reinforcement_number"];

    public string DataOwnerCode { get; set; } = string.Empty;
    public string LinePlanningNumber { get; set; } = string.Empty;
    public DateOnly OperatingDay { get; set; }
    public int JourneyNumber { get; set; }
    public int ReinforcementNumber { get; set; }
    public string MessageType { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;
    public string? UserStopCode { get; set; }
    public int? PassageSequenceNumber { get; set; }
    public string VehicleNumber { get; set; } = string.Empty;
    public int? Punctuality { get; set; }
    public double? RDX { get; set; }
    public double? RDY { get; set; }
    public int? DistanceSinceLastStop { get; set; }
    public int? BlockCode { get; set; }
    public int? WheelChairAccessible { get; set; }
    public int? NumberOfCoaches { get; set; }
    public DateTime Timestamp { get; set; }
    public string Version { get; set; } = string.Empty;
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
}
