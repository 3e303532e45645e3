using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// Root of a NeTEx document, holding only what the timetable conversions read.
/// </summary>
[XmlRoot("PublicationDelivery", Namespace = NetexNamespace)]
public class PublicationDelivery
{
    public const string NetexNamespace = "http://www.netex.org.uk/netex";
    public const string GmlNamespace = "http://www.opengis.net/gml/3.2";

    [XmlElement("dataObjects")]
    public DataObjects DataObjects { get; set; } = new();
}
