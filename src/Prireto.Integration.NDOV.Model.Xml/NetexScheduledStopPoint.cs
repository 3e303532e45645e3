using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// A stop point; PrivateCode is the user stop code.
/// </summary>
public class NetexScheduledStopPoint
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    [XmlAttribute("version")]
    public string Version { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
    public NetexLocation Location { get; set; } = new();
    public string PrivateCode { get; set; } = string.Empty;
}
