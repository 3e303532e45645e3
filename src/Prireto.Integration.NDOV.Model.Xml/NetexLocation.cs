using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexLocation
{
    /// <summary>
    /// "x y" in Rijksdriehoek metres.
    /// </summary>
    [XmlElement("pos", Namespace = PublicationDelivery.GmlNamespace)]
    public string Pos { get; set; } = string.Empty;
}
