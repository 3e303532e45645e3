// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.Core.Utils;

/// <summary>
/// A point of a shape in WGS84 degrees, with the distance travelled along the shape up to it.
/// </summary>
public record ShapePoint(double Latitude, double Longitude, double? Distance);
