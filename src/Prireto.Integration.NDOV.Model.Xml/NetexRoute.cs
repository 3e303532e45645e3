using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexRoute
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    public NetexRef? LineRef { get; set; }

    /// <summary>
    /// Such as "outbound" or "inbound".
    /// </summary>
    public string DirectionType { get; set; } = string.Empty;
}
