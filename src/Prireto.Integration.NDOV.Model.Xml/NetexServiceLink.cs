using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// The way between two consecutive stop points, drawn by its projection.
/// </summary>
public class NetexServiceLink
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    [XmlArray("projections")]
    [XmlArrayItem("LinkSequenceProjection")]
    public List<NetexLinkSequenceProjection> Projections { get; set; } = [];
}
