namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// One stop of a journey (table stop_time): TripId is the journey id, StopId the user stop code, and the times are spans past midnight of the operating day, past 24:00 after midnight.
/// </summary>
public class StopTime
{
    public string TripId { get; set; } = string.Empty;
    public int StopSequence { get; set; }
    public string StopId { get; set; } = string.Empty;
    public TimeSpan ArrivalTime { get; set; }
    public TimeSpan DepartureTime { get; set; }
    public double? ShapeDistTraveled { get; set; }
}
