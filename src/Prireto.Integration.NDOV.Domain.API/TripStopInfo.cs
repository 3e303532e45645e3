namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// One stop of a journey; TripId is the journey number and the times are spans past midnight.
/// </summary>
public class TripStopInfo
{
    public string StopId { get; set; } = string.Empty;
    public string StopName { get; set; } = string.Empty;
    public string TripId { get; set; } = string.Empty;
    public int StopSequence { get; set; }
    public TimeSpan ArrivalTime { get; set; }
    public TimeSpan DepartureTime { get; set; }
    public double? ShapeDistTraveled { get; set; }
}
