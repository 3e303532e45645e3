namespace Prireto.Integration.NDOV.Domain.API;

/// <summary>
/// The shape and the stops of the journey a vehicle is on.
/// </summary>
public class ShapeJourneyStop
{
    public string AgencyId { get; set; } = string.Empty;
    public string TripId { get; set; } = string.Empty;
    public string VehicleLabel { get; set; } = string.Empty;
    public IList<ShapeInfo> Shapes { get; set; } = [];
    public IList<ShapeStopInfo> Stops { get; set; } = [];
}
