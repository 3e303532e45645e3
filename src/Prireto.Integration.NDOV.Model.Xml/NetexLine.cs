using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// A line; PrivateCode is the line planning number, PublicCode the number shown to travellers.
/// </summary>
public class NetexLine
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
    public string TransportMode { get; set; } = string.Empty;
    public string PublicCode { get; set; } = string.Empty;
    public string PrivateCode { get; set; } = string.Empty;
    public NetexPresentation? Presentation { get; set; }
}
