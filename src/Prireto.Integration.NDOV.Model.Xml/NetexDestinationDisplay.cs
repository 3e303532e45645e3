/*
 * Maps a DestinationDisplay by its id attribute, with Name and FrontText read as child elements.
 */
using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexDestinationDisplay
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
    public string FrontText { get; set; } = string.Empty;
}
