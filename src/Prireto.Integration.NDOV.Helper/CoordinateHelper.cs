using System.Globalization;

namespace Prireto.Integration.NDOV.Helper;

public static class CoordinateHelper
{
    // Published approximation formulas (Schreutelkamp and Strang van Hees) from Rijksdriehoek
    // (EPSG:28992) to WGS84, within about a metre inside the Netherlands: each term is
    // coefficient * dX^p * dY^q in arc seconds, with dX and dY in units of 100 km from Amersfoort.
    private static readonly (int P, int Q, double K)[] LatitudeTerms =
    [
        (0, 1, 3235.65389), (2, 0, -32.58297), (0, 2, -0.24750), (2, 1, -0.84978), (0, 3, -0.06550), (2, 2, -0.01709),
        (1, 0, -0.00738), (4, 0, 0.00530), (2, 3, -0.00039), (4, 1, 0.00033), (1, 1, -0.00012)
    ];

    private static readonly (int P, int Q, double K)[] LongitudeTerms =
    [
        (1, 0, 5260.52916), (1, 1, 105.94684), (1, 2, 2.45656), (3, 0, -0.81885), (1, 3, 0.05594), (3, 1, -0.05607),
        (0, 1, 0.01199), (3, 2, -0.00256), (1, 4, 0.00128), (0, 2, 0.00022), (2, 0, -0.00022), (5, 0, 0.00026)
    ];

    /// <summary>
    /// Turns "x y" in Rijksdriehoek metres into WGS84 latitude and longitude in degrees.
    /// </summary>
    public static (double Latitude, double Longitude) Transform(string rdCoordinates)
    {
        var parts = rdCoordinates.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var dX = (double.Parse(parts[0], CultureInfo.InvariantCulture) - 155000) * 1e-5;
        var dY = (double.Parse(parts[1], CultureInfo.InvariantCulture) - 463000) * 1e-5;

        double Sum((int P, int Q, double K)[] terms) => terms.Sum(t => t.K * Math.Pow(dX, t.P) * Math.Pow(dY, t.Q)) / 3600;

        return (52.15517440 + Sum(LatitudeTerms), 5.38720621 + Sum(LongitudeTerms));
    }
}
