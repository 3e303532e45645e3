using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// Any NeTEx frame; each frame kind fills only its own collections (vehicle types in a
/// ResourceFrame, lines to journey patterns in a ServiceFrame, journeys in a TimetableFrame,
/// blocks in a VehicleScheduleFrame).
/// </summary>
public class NetexFrame
{
    [XmlArray("vehicleTypes")]
    [XmlArrayItem("VehicleType")]
    public List<NetexVehicleType> VehicleTypes { get; set; } = [];

    [XmlArray("lines")]
    [XmlArrayItem("Line")]
    public List<NetexLine> Lines { get; set; } = [];

    [XmlArray("routes")]
    [XmlArrayItem("Route")]
    public List<NetexRoute> Routes { get; set; } = [];

    [XmlArray("scheduledStopPoints")]
    [XmlArrayItem("ScheduledStopPoint")]
    public List<NetexScheduledStopPoint> ScheduledStopPoints { get; set; } = [];

    [XmlArray("destinationDisplays")]
    [XmlArrayItem("DestinationDisplay")]
    public List<NetexDestinationDisplay> DestinationDisplays { get; set; } = [];

    [XmlArray("serviceLinks")]
    [XmlArrayItem("ServiceLink")]
    public List<NetexServiceLink> ServiceLinks { get; set; } = [];

    [XmlArray("journeyPatterns")]
    [XmlArrayItem("ServiceJourneyPattern")]
    public List<NetexServiceJourneyPattern> JourneyPatterns { get; set; } = [];

    [XmlArray("vehicleJourneys")]
    [XmlArrayItem("ServiceJourney")]
    public List<NetexServiceJourney> VehicleJourneys { get; set; } = [];

    [XmlArray("blocks")]
    [XmlArrayItem("Block")]
    public List<NetexBlock> Blocks { get; set; } = [];
}
