/*
 * Maps one journey pattern stop point: its id, its order, and its scheduled stop point reference.
 */
using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexStopPointInJourneyPattern
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    [XmlAttribute("order")]
    public int Order { get; set; }

    public NetexRef? ScheduledStopPointRef { get; set; }
}
