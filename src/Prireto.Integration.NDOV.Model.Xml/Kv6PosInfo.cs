namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// One KV6 position message of a vehicle; RDX and RDY are Rijksdriehoek metres.
/// </summary>
public class Kv6PosInfo
{
    public DataOwnerCode DataOwnerCode { get; set; }
    public string LinePlanningNumber { get; set; } = string.Empty;
    public DateOnly OperatingDay { get; set; }
    public int JourneyNumber { get; set; }
    public int ReinforcementNumber { get; set; }

    /// <summary>
    /// DELAY, INIT, ARRIVAL, ONSTOP, DEPARTURE, ONROUTE, OFFROUTE or END.
    /// </summary>
    public string MessageType { get; set; } = string.Empty;

    public MessageSource Source { get; set; }
    public string? UserStopCode { get; set; }
    public int? PassageSequenceNumber { get; set; }
    public string? VehicleNumber { get; set; }
    public int? Punctuality { get; set; }
    public double? RDX { get; set; }
    public double? RDY { get; set; }
    public int? DistanceSinceLastStop { get; set; }
    public int? BlockCode { get; set; }
    public WheelChairAccessible? WheelChairAccessible { get; set; }
    public int? NumberOfCoaches { get; set; }
    public DateTime Timestamp { get; set; }
}
