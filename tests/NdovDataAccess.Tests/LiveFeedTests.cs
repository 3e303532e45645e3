/*
 * These tests write KV6 positions, KV8 pass times and KV15 stop messages through the write service
 * and read them back with SQL or the state services. All tests in the class share one database.
 * Each test therefore uses its own vehicle and journey numbers and filters on them, so rows from
 * other tests don't change its counts. The internal Kv6 and Kv8 builders fill every field with
 * fixed QBUZZ and g501 values, and ReadTests reuses them.
 */
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;
using Prireto.Integration.NDOV.Model;
using Prireto.Integration.NDOV.Model.Csv;
using Prireto.Integration.NDOV.Model.Xml;

namespace NdovDataAccess.Tests;

public class LiveFeedTests(DatabaseFixture db) : IClassFixture<DatabaseFixture>
{
    /// <summary>
    /// This drops the sub-second ticks, so 12:00:00.734 becomes 12:00:00. PostgreSQL keeps
    /// microseconds, not 100 ns ticks, so an untruncated Now could come back unequal, as in the
    /// LastOnline check.
    /// </summary>
    private static readonly DateTime Now = new(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc);

    /// <summary>
    /// OperatingDay defaults to the date of time. The default RD coordinates lie inside the grid,
    /// so a latitude and longitude can be derived.
    /// </summary>
    internal static Kv6PosInfo Kv6(string vehicle, int journey, string type, DateTime time, string stop = "10001", double? x = 233500, double? y = 582000, DateOnly? day = null) => new()
    {
        DataOwnerCode = DataOwnerCode.QBUZZ, LinePlanningNumber = "g501", OperatingDay = day ?? DateOnly.FromDateTime(time), JourneyNumber = journey,
        MessageType = type, Source = MessageSource.VEHICLE, UserStopCode = stop, VehicleNumber = vehicle, Punctuality = 60, RDX = x, RDY = y, Timestamp = time
    };

    /// <summary>
    /// Gives one column of the vehicle_status row for the vehicle, or null when it has no row.
    /// </summary>
    private object? Status(string vehicle, string column) => db.Scalar($"SELECT {column} FROM ndov.vehicle_status WHERE vehicle_number = '{vehicle}'");

    [Fact]
    public async Task SaveKv6PosInfoList_StoresPositionsAndVehicleStatus()
    {
        // The test expects journey 1's two messages to leave one row holding the later DEPARTURE.
        // It also expects the message with a blank vehicle number to store nothing, so journeys 1
        // to 3 give two rows.
        var response = await db.Write.SaveKv6PosInfoListAsync(
            [Kv6("100", 1, "ONROUTE", Now.AddMinutes(-1)), Kv6("100", 1, "DEPARTURE", Now, "10002"), Kv6("101", 2, "ONROUTE", Now), Kv6(" ", 3, "ONROUTE", Now)], "v1");

        Assert.True(response.Success);
        Assert.Equal(2L, db.Scalar("SELECT count(*) FROM ndov.kv6_pos_info WHERE journey_number IN (1, 2, 3)"));
        Assert.Equal("DEPARTURE", db.Scalar("SELECT message_type FROM ndov.kv6_pos_info WHERE journey_number = 1"));
        // The vehicle status follows the newest message: stop 10002, still active.
        Assert.Equal(("10002", true), (Status("100", "user_stop_code"), Status("100", "is_active")));
        // RD (233500, 582000) is expected to give a latitude of about 53.2, checked to one
        // decimal.
        Assert.Equal(53.2, (double)Status("101", "latitude")!, 1);
    }

    [Fact]
    public async Task VehicleStatus_OlderMessageDoesNotOverwriteNewer()
    {
        await db.Write.SaveKv6PosInfoListAsync([Kv6("110", 10, "ONROUTE", Now, "10003")], "v1");
        // This message arrives second but is five minutes older, so the status should keep journey
        // 10 at stop 10003.
        await db.Write.SaveKv6PosInfoListAsync([Kv6("110", 11, "ONROUTE", Now.AddMinutes(-5), "10001")], "v1");

        Assert.Equal("10003", Status("110", "user_stop_code"));
        Assert.Equal(10, Status("110", "journey_number"));
    }

    [Fact]
    public async Task VehicleStatus_EndMakesVehicleInactiveAndKeepsPosition()
    {
        await db.Write.SaveKv6PosInfoListAsync([Kv6("120", 20, "ONROUTE", Now.AddMinutes(-1))], "v1");
        var latitude = Status("120", "latitude");
        await db.Write.SaveKv6PosInfoListAsync([Kv6("120", 20, "END", Now, x: null, y: null)], "v1");

        Assert.Equal(("END", false, latitude), (Status("120", "message_type"), Status("120", "is_active"), Status("120", "latitude")));
        Assert.Equal(latitude, db.Scalar("SELECT latitude FROM ndov.kv6_pos_info WHERE journey_number = 20"));
    }

    [Fact]
    public async Task StateServices_GiveNewestMessagesAndState()
    {
        // Vehicle 131 goes online on journey 31, ends it 10 minutes ago and is online again on
        // journey 32 now. Vehicle 130 only has an INIT.
        await db.Write.SaveKv6PosInfoListAsync(
            [Kv6("131", 31, "ONROUTE", Now.AddMinutes(-20)), Kv6("131", 31, "END", Now.AddMinutes(-10)), Kv6("131", 32, "ONROUTE", Now), Kv6("130", 30, "INIT", Now)], "v1");
        var state = db.State;

        // The filter on "13" leaves out the vehicles that other tests in the shared database have
        // written.
        var list = state.LoadPosInfoList().Value!.Where(x => x.VehicleNumber.StartsWith("13")).ToList();
        var listAsync = (await state.LoadPosInfoListAsync()).Value!.Where(x => x.VehicleNumber.StartsWith("13")).ToList();
        // The list is expected to hold one entry per vehicle, ordered by number, each with its
        // newest journey.
        Assert.Equal(["130", "131"], list.Select(x => x.VehicleNumber));
        Assert.Equal([30, 32], list.Select(x => x.JourneyNumber));
        Assert.Equal(list.Select(x => x.JourneyNumber), listAsync.Select(x => x.JourneyNumber));

        Assert.Equal(32, state.GetPosInfoByVehicleNo("131").Value!.JourneyNumber);
        Assert.Equal(32, (await state.GetPosInfoByVehicleNoAsync("131")).Value!.JourneyNumber);
        Assert.Equal("ONROUTE", state.GetLatestOnPosInfoByVehicleNo("131").Value!.MessageType);
        Assert.Equal("ONROUTE", (await state.GetLatestOnPosInfoByVehicleNoAsync("131")).Value!.MessageType);

        var onAndOff = state.GetLatestOnAndOffPosInfoByVehicleNo("131").Value!;
        // This expects the newest online message first, then the newest END.
        Assert.Equal(["ONROUTE", "END"], onAndOff.Select(x => x.MessageType));
        Assert.Equal(onAndOff.Select(x => x.Timestamp), (await state.GetLatestOnAndOffPosInfoByVehicleNoAsync("131")).Value!.Select(x => x.Timestamp));
        var ndovState = onAndOff.ToNdovState();
        // ToNdovState is expected to take LastOnline from the ONROUTE (Now) and LastOffline from
        // the END (Now minus 10 minutes).
        Assert.Equal(("131", "ONROUTE", Now, Now.AddMinutes(-10)), (ndovState.VehicleNo, ndovState.State, ndovState.LastOnline, ndovState.LastOffline));
        // Vehicle 130 never sent an END, so LastOffline stays null.
        Assert.Null((await state.GetLatestOnAndOffPosInfoByVehicleNoAsync("130")).Value!.ToNdovState().LastOffline);
    }

    [Fact]
    public async Task StateServices_UnknownVehicle()
    {
        var state = db.State;

        // For an unknown vehicle the calls differ. GetPosInfoByVehicleNo succeeds with an empty
        // message, and the GetLatestOn calls report "Vehicle 999 not found". For
        // GetLatestOnAndOff, the sync call gives an empty list and the async one gives the
        // message.
        Assert.True(state.GetPosInfoByVehicleNo("999").Success);
        Assert.Equal("", (await state.GetPosInfoByVehicleNoAsync("999")).Value!.VehicleNumber);
        Assert.Equal("Vehicle 999 not found", state.GetLatestOnPosInfoByVehicleNo("999").Message);
        Assert.Equal("Vehicle 999 not found", (await state.GetLatestOnPosInfoByVehicleNoAsync("999")).Message);
        Assert.Empty(state.GetLatestOnAndOffPosInfoByVehicleNo("999").Value!);
        Assert.Equal("Vehicle 999 not found", (await state.GetLatestOnAndOffPosInfoByVehicleNoAsync("999")).Message);
    }

    /// <summary>
    /// expected is used for all four target and expected times, and the direction defaults to 2.
    /// </summary>
    internal static Kv8DatedPassTime Kv8(int journey, int order, string stop, TimeSpan expected, int direction = 2) => new()
    {
        DataOwnerCode = DataOwnerCode.QBUZZ, OperationDate = DateOnly.FromDateTime(Now), LinePlanningNumber = "g501", JourneyNumber = journey,
        UserStopOrderNumber = order, UserStopCode = stop, LineDirection = direction, LastUpdateTimeStamp = Now, TripStopStatus = TripStopStatus.DRIVING,
        TargetArrivalTime = expected, TargetDepartureTime = expected, ExpectedArrivalTime = expected, ExpectedDepartureTime = expected,
        ReasonType = ReasonType.Personnel, TimingPointDataOwnerCode = DataOwnerCode.QBUZZ
    };

    [Fact]
    public async Task SaveKv8DatedPassTime_UpsertsOnItsKey()
    {
        await db.Write.SaveKv8DatedPassTimeAsync([Kv8(40, 1, "10001", TimeSpan.FromHours(8)), Kv8(40, 2, "10002", TimeSpan.FromHours(8.1), 1)]);
        // The key is journey 40 with stop order 1, so this call should update that row rather than
        // add a third.
        var second = await db.Write.SaveKv8DatedPassTimeAsync([Kv8(40, 1, "10001", TimeSpan.FromHours(8.5))]);

        Assert.True(second.Success);
        Assert.Equal(2L, db.Scalar("SELECT count(*) FROM ndov.kv8_dated_pass_time WHERE journey_number = 40"));
        Assert.Equal(TimeSpan.FromHours(8.5), db.Scalar("SELECT expected_arrival_time FROM ndov.kv8_dated_pass_time WHERE journey_number = 40 AND user_stop_order_number = 1"));
        // line_direction is expected back one lower than given: order 1 was sent with 2 and order
        // 2 with 1. The reason type is expected as the number 2.
        Assert.Equal("1 DRIVING 2 QBUZZ, 0 DRIVING 2 QBUZZ", db.Scalar(
            "SELECT string_agg(concat_ws(' ', line_direction, trip_stop_status, reason_type, timing_point_data_owner_code), ', ' ORDER BY user_stop_order_number) FROM ndov.kv8_dated_pass_time WHERE journey_number = 40"));
    }

    /// <summary>
    /// The code date and number 7 are fixed, so both saves address the same message and only the
    /// content differs.
    /// </summary>
    private static Kv15StopMessageData Kv15(string content) => new()
    {
        DataOwnerCode = "QBUZZ", MessageCodeDate = new DateOnly(2026, 12, 14), MessageCodeNumber = 7, UserStopCodes = ["10001", "10002"],
        LinePlanningNumbers = ["g501"], MessageType = MessageType.GENERAL, ReasonType = ReasonType.Environment, MessageStartTime = Now,
        MessageTimestamp = Now, MessageContent = content
    };

    [Fact]
    public async Task SaveKv15StopMessage_AddsThenUpdatesTheSameMessage()
    {
        Assert.True(db.Write.SaveKv15StopMessage(Kv15("Stop closed")).Success);
        Assert.True((await db.Write.SaveKv15StopMessageAsync(Kv15("Stop moved"))).Success);

        // The count covers the whole table, which holds only this test's message because no other
        // test in the class writes KV15.
        Assert.Equal(1L, db.Scalar("SELECT count(*) FROM ndov.kv15_stop_message"));
        // PostgreSQL arrays start at 1, so user_stop_codes[2] is the second code. sub_reason_type
        // is expected to be 0 because it is never set.
        Assert.Equal("Stop moved GENERAL Environment 0 10002", db.Scalar("SELECT concat_ws(' ', message_content, message_type, reason_type, sub_reason_type, user_stop_codes[2]) FROM ndov.kv15_stop_message"));
    }
}
