using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// The content of dataObjects: composite frames, and any frames placed directly under it.
/// </summary>
public class DataObjects
{
    [XmlElement("CompositeFrame")]
    public List<NetexCompositeFrame> CompositeFrames { get; set; } = [];

    [XmlElement("ResourceFrame", typeof(NetexResourceFrame))]
    [XmlElement("ServiceFrame", typeof(NetexServiceFrame))]
    [XmlElement("TimetableFrame", typeof(NetexTimetableFrame))]
    [XmlElement("VehicleScheduleFrame", typeof(NetexVehicleScheduleFrame))]
    public List<NetexFrame> Frames { get; set; } = [];
}
