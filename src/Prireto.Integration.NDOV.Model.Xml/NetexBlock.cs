/*
 * Maps a NeTEx Block: its id attribute, optional name and private code, and its VehicleJourneyRef
 * journey references.
 */
using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexBlock
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    public string? Name { get; set; }
    public string? PrivateCode { get; set; }

    [XmlArray("journeys")]
    [XmlArrayItem("VehicleJourneyRef")]
    public List<NetexRef> Journeys { get; set; } = [];
}
