/*
 * Maps a ServiceJourney: its id, journey number, pattern and vehicle type references, and its
 * passing times.
 */
using System.Xml.Serialization;

namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// A journey; PrivateCode is the journey number.
/// </summary>
public class NetexServiceJourney
{
    [XmlAttribute("id")]
    public string Id { get; set; } = string.Empty;

    public string PrivateCode { get; set; } = string.Empty;
    public NetexRef? ServiceJourneyPatternRef { get; set; }
    public NetexRef? VehicleTypeRef { get; set; }

    /// <summary>
    /// Each passing time refers to a stop point in the journey pattern, not directly to a scheduled
    /// stop point.
    /// </summary>
    [XmlArray("passingTimes")]
    [XmlArrayItem("TimetabledPassingTime")]
    public List<NetexTimetabledPassingTime> PassingTimes { get; set; } = [];
}
