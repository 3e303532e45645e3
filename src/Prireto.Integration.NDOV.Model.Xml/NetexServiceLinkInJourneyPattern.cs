/*
 * Maps one ordered link of a journey pattern to its service link reference.
 */
using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexServiceLinkInJourneyPattern
{
    [XmlAttribute("order")]
    public int Order { get; set; }

    public NetexRef? ServiceLinkRef { get; set; }
}
