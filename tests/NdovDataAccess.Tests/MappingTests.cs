/*
 * These are unit tests, with no database, of ToKv6PosInfoDto. They check how it turns
 * Rijksdriehoek (RD) coordinates into WGS84 latitude and longitude, and that it gives no position
 * when a coordinate is missing or lies outside the grid. They also check the copied fields: the
 * owner code, the version argument, the wheelchair value and a UTC timestamp.
 */
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;
using Prireto.Integration.NDOV.Model;
using Prireto.Integration.NDOV.Model.Xml;

namespace NdovDataAccess.Tests;

public class MappingTests
{
    private static Kv6PosInfo Message(double? x, double? y) => new()
    {
        DataOwnerCode = DataOwnerCode.QBUZZ, LinePlanningNumber = "g501", JourneyNumber = 1001, MessageType = "ONROUTE",
        VehicleNumber = "4012", RDX = x, RDY = y, WheelChairAccessible = WheelChairAccessible.ACCESSIBLE,
        Timestamp = new DateTime(2026, 12, 14, 8, 0, 0)
    };

    [Fact]
    public void Kv6_RdCoordinatesBecomeWgs84()
    {
        // The origin of the Rijksdriehoek grid is the tower of Amersfoort; Dam square lies in Amsterdam.
        var amersfoort = Message(155000, 463000).ToKv6PosInfoDto("v1");
        // The Dam position is only checked to two decimals, while the grid origin is checked to
        // six.
        var dam = Message(121400, 487400).ToKv6PosInfoDto("v1");

        Assert.Equal(52.15517440, amersfoort.Latitude!.Value, 6);
        Assert.Equal(5.38720621, amersfoort.Longitude!.Value, 6);
        Assert.Equal(52.373, dam.Latitude!.Value, 2);
        Assert.Equal(4.893, dam.Longitude!.Value, 2);
        // Message builds Timestamp without a kind. The DTO's is expected to be Utc, with
        // ACCESSIBLE stored as 1.
        Assert.Equal(("QBUZZ", "v1", 1, DateTimeKind.Utc), (amersfoort.DataOwnerCode, amersfoort.Version, amersfoort.WheelChairAccessible, amersfoort.Timestamp.Kind));
    }

    /// <summary>
    /// The cases are x = 0, y = 620000, and a missing x. Each gives no latitude or longitude, but
    /// RDX is still copied as given.
    /// </summary>
    [Theory]
    [InlineData(0d, 463000d)]
    [InlineData(155000d, 620000d)]
    [InlineData(null, 463000d)]
    public void Kv6_RdOutsideTheGridGivesNoPosition(double? x, double? y)
    {
        var dto = Message(x, y).ToKv6PosInfoDto("v1");

        Assert.Null(dto.Latitude);
        Assert.Null(dto.Longitude);
        Assert.Equal(x, dto.RDX);
    }
}
