/*
 * A plain property bag whose first eight properties are the key fields named in PrimaryKeys, in
 * the same order, followed by the payload of one row. Non-nullable strings start empty; nullable
 * fields and non-nullable bools start as null and false respectively. Times of day are spans,
 * while LastUpdateTimeStamp is a full DateTime.
 */
namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// Stored form of one KV8 dated pass time (table kv8_dated_pass_time), with its enums as text and
/// times as spans past midnight of the operation date.
/// </summary>
public class Kv8DatedPassTimeDto
{
    /// <summary>
    /// The eight key columns of the EF mapping, used as the conflict target of the bulk upsert.
    /// </summary>
    public static string[] PrimaryKeys { get; } = ["data_owner_code", "operation_date", "line_planning_number", "journey_number", "fortify_order_number", "user_stop_order_number", "user_stop_code", "local_service_level_code"];

    /// <summary>
    /// Start of the key fields. Two rows that agree on all eight of them collide on the upsert's
    /// conflict target.
    /// </summary>
    public string DataOwnerCode { get; set; } = string.Empty;
    public DateOnly OperationDate { get; set; }
    public string LinePlanningNumber { get; set; } = string.Empty;
    public int JourneyNumber { get; set; }
    public int FortifyOrderNumber { get; set; }
    public int UserStopOrderNumber { get; set; }
    public string UserStopCode { get; set; } = string.Empty;
    public int LocalServiceLevelCode { get; set; }
    public int JourneyPatternCode { get; set; }
    public int LineDirection { get; set; }
    /// <summary>
    /// A full date and time, unlike the span-valued times of day below.
    /// </summary>
    public DateTime LastUpdateTimeStamp { get; set; }
    public string? DestinationCode { get; set; }
    public bool IsTimingStop { get; set; }
    /// <summary>
    /// Expected times are nullable, so a row may lack them, unlike the target times.
    /// </summary>
    public TimeSpan? ExpectedArrivalTime { get; set; }
    public TimeSpan? ExpectedDepartureTime { get; set; }
    public string TripStopStatus { get; set; } = string.Empty;
    public string? MessageContent { get; set; }
    public string MessageType { get; set; } = string.Empty;
    public string? SideCode { get; set; }
    public int? NumberOfCoaches { get; set; }
    public string WheelChairAccessible { get; set; } = string.Empty;
    public string OperatorCode { get; set; } = string.Empty;
    public string ReasonType { get; set; } = string.Empty;
    public string SubReasonType { get; set; } = string.Empty;
    public string? ReasonContent { get; set; }
    public string AdviceType { get; set; } = string.Empty;
    public string SubAdviceType { get; set; } = string.Empty;
    public string? AdviceContent { get; set; }
    public string? TimingPointDataOwnerCode { get; set; }
    public string? TimingPointCode { get; set; }
    public string JourneyStopType { get; set; } = string.Empty;
    /// <summary>
    /// Not nullable: a row always has target times, and an unset one reads as TimeSpan.Zero,
    /// midnight of OperationDate. 08:04 on the operation date is stored as 08:04:00.
    /// </summary>
    public TimeSpan TargetArrivalTime { get; set; }
    public TimeSpan TargetDepartureTime { get; set; }
    /// <summary>
    /// Recorded times are nullable like the expected times.
    /// </summary>
    public TimeSpan? RecordedArrivalTime { get; set; }
    public TimeSpan? RecordedDepartureTime { get; set; }
    public string? VehicleNumber { get; set; }
    public int? BlockCode { get; set; }
    public int? LineVeTagNumber { get; set; }
    public int? VejoJourneyNumber { get; set; }
    public string VehicleJourneyType { get; set; } = string.Empty;
    public int? VejoBlockNumCode { get; set; }
    /// <summary>
    /// The journey's departure and arrival are also spans rather than full dates.
    /// </summary>
    public TimeSpan? VejoDepartureTime { get; set; }
    public TimeSpan? VejoArrivalTime { get; set; }
    public string VejoTripStatusType { get; set; } = string.Empty;
    /// <summary>
    /// These bools are not nullable, so an unset flag reads as false.
    /// </summary>
    public bool ExtraJourney { get; set; }
    public bool CancelledJourney { get; set; }
    public string ShowCancelledTrip { get; set; } = string.Empty;
    public string ShowFlexibleTrip { get; set; } = string.Empty;
    public bool Monitored { get; set; }
    public string MonitoringError { get; set; } = string.Empty;
    public bool ExtraCall { get; set; }
    public bool CancelledCall { get; set; }
    public string? AimedQuayRef { get; set; }
    public string? ExpectedQuayRef { get; set; }
    public string? ActualQuayRef { get; set; }
    public string Occupancy { get; set; } = string.Empty;
    public string? LineDestColor { get; set; }
    public string? LineDestTextColor { get; set; }
    public bool GetIn { get; set; }
    public bool GetOut { get; set; }
    public string? LinePublicNumber { get; set; }
    public bool PlannedMonitored { get; set; }
    public string TransportType { get; set; } = string.Empty;
    public string? QuayCode { get; set; }
    public string? RelevantDestNameDetail { get; set; }
    public string? DestinationName { get; set; }
    public string? DestinationDetail { get; set; }
    public bool PredictionInaccurate { get; set; }
    public string? SituationRef { get; set; }
}
