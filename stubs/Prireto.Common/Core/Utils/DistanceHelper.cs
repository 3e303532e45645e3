// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.Core.Utils;

public static class DistanceHelper
{
    private const double MetresPerDegree = 111320;

    /// <summary>
    /// Projects the point onto the nearest segment of the shape and returns the distance travelled
    /// along the shape at that projection, interpolated between the segment's ends; 0 for an empty
    /// shape.
    /// </summary>
    public static double GetShapePointDistance(ShapePoint point, List<ShapePoint> shape)
    {
        if (shape.Count == 1) return shape[0].Distance ?? 0;

        // Local flat coordinates in metres around the point are close enough over a segment.
        var scaleX = MetresPerDegree * Math.Cos(point.Latitude * Math.PI / 180);
        double X(ShapePoint p) => (p.Longitude - point.Longitude) * scaleX;
        double Y(ShapePoint p) => (p.Latitude - point.Latitude) * MetresPerDegree;

        double result = 0, nearest = double.MaxValue;
        for (var i = 0; i + 1 < shape.Count; i++)
        {
            ShapePoint a = shape[i], b = shape[i + 1];
            double dx = X(b) - X(a), dy = Y(b) - Y(a), length = dx * dx + dy * dy;
            var t = length == 0 ? 0 : Math.Clamp(-(X(a) * dx + Y(a) * dy) / length, 0, 1);
            double px = X(a) + t * dx, py = Y(a) + t * dy, squared = px * px + py * py;
            if (squared < nearest)
            {
                nearest = squared;
                var start = a.Distance ?? 0;
                result = start + t * ((b.Distance ?? start) - start);
            }
        }
        return result;
    }
}
