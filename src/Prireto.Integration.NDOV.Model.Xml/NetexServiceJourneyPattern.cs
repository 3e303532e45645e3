using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexServiceJourneyPattern
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    public NetexRef? RouteRef { get; set; }
    public NetexRef? DestinationDisplayRef { get; set; }

    [XmlArray("pointsInSequence")]
    [XmlArrayItem("StopPointInJourneyPattern")]
    public List<NetexStopPointInJourneyPattern> PointsInSequence { get; set; } = [];

    /// <summary>
    /// In the Dutch profile link n runs from stop point n to stop point n + 1.
    /// </summary>
    [XmlArray("linksInSequence")]
    [XmlArrayItem("ServiceLinkInJourneyPattern")]
    public List<NetexServiceLinkInJourneyPattern> LinksInSequence { get; set; } = [];
}
