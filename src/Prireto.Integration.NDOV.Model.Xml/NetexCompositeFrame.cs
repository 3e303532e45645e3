/*
 * Maps a CompositeFrame; inside its frames element, each child element name picks which NetexFrame
 * subclass is created.
 */
using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexCompositeFrame
{
    [XmlArray("frames")]
    [XmlArrayItem("ResourceFrame", typeof(NetexResourceFrame))]
    [XmlArrayItem("ServiceFrame", typeof(NetexServiceFrame))]
    [XmlArrayItem("TimetableFrame", typeof(NetexTimetableFrame))]
    [XmlArrayItem("VehicleScheduleFrame", typeof(NetexVehicleScheduleFrame))]
    public List<NetexFrame> Frames { get; set; } = [];
}
