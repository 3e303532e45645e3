using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexLineString
{
    /// <summary>
    /// "x1 y1 x2 y2 ..." in Rijksdriehoek metres.
    /// </summary>
    [XmlElement("posList", Namespace = PublicationDelivery.GmlNamespace)]
    public string PosList { get; set; } = string.Empty;
}
