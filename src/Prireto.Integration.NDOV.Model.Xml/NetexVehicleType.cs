/*
 * Maps a VehicleType by id; ShortName and Description stay null when their elements are absent.
 */
using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexVehicleType
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
    public string? ShortName { get; set; }
    public string? Description { get; set; }
}
