/*
 * Maps one projection of a service link to its GML LineString, which is null when absent.
 */
using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexLinkSequenceProjection
{
    [XmlElement("LineString", Namespace = PublicationDelivery.GmlNamespace)]
    public NetexLineString? LineString { get; set; }
}
