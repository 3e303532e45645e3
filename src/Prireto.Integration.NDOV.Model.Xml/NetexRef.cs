using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// Any NeTEx reference element, such as LineRef or VehicleJourneyRef.
/// </summary>
public class NetexRef
{
    [XmlAttribute("ref")]
    public string Ref { get; set; } = string.Empty;
}
