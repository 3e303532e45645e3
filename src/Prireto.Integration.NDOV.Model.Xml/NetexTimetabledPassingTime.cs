namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// The times at one stop point of a journey: times of day ("hh:mm:ss"), each with the number of
/// days after the operating day it falls on.
/// </summary>
public class NetexTimetabledPassingTime
{
    public NetexRef? StopPointInJourneyPatternRef { get; set; }
    public string? ArrivalTime { get; set; }
    public int ArrivalDayOffset { get; set; }
    public string? DepartureTime { get; set; }
    public int DepartureDayOffset { get; set; }
}
