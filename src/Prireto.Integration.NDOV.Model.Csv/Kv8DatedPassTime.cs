/*
 * Holds one flat KV8 row for a journey at a stop on an operation date. It carries the line,
 * journey and stop identifiers with the stop's order; target, expected and recorded times; the
 * vehicle and block; flags for cancellation, extra journeys and calls, and monitoring; the
 * attached reason and advice; and display data such as destination, quay and colours.
 */
namespace Prireto.Integration.NDOV.Model.Csv;

/// <summary>
/// One KV8 dated pass time of a journey at a stop; times are spans past midnight of the operation
/// date.
/// </summary>
public class Kv8DatedPassTime
{
    public DataOwnerCode DataOwnerCode { get; set; }
    public DateOnly OperationDate { get; set; }
    public string LinePlanningNumber { get; set; } = string.Empty;
    public int JourneyNumber { get; set; }
    public int FortifyOrderNumber { get; set; }
    public int UserStopOrderNumber { get; set; }
    public string UserStopCode { get; set; } = string.Empty;
    public int LocalServiceLevelCode { get; set; }
    public int JourneyPatternCode { get; set; }
    /// <summary>
    /// 1 or 2, as KV8 numbers the two directions of a line.
    /// </summary>
    public int LineDirection { get; set; }
    public DateTime LastUpdateTimeStamp { get; set; }
    public string? DestinationCode { get; set; }
    public bool IsTimingStop { get; set; }
    public TimeSpan? ExpectedArrivalTime { get; set; }
    public TimeSpan? ExpectedDepartureTime { get; set; }
    public TripStopStatus TripStopStatus { get; set; }
    public string? MessageContent { get; set; }
    /// <summary>
    /// This MessageType is the KvEnums enum (GENERAL, ADDITIONAL, OVERRULE, BOTTOMLINE), unlike the
    /// free string of the same name on Kv6PosInfo.
    /// </summary>
    public MessageType MessageType { get; set; }
    public string? SideCode { get; set; }
    public int? NumberOfCoaches { get; set; }
    public WheelChairAccessible WheelChairAccessible { get; set; }
    /// <summary>
    /// OperatorCode uses the same DataOwnerCode enum as DataOwnerCode, so one row can hold two
    /// different owners.
    /// </summary>
    public DataOwnerCode OperatorCode { get; set; }
    public ReasonType ReasonType { get; set; }
    public SubReasonType SubReasonType { get; set; }
    public string? ReasonContent { get; set; }
    public AdviceType AdviceType { get; set; }
    public SubAdviceType SubAdviceType { get; set; }
    public string? AdviceContent { get; set; }
    public DataOwnerCode? TimingPointDataOwnerCode { get; set; }
    public string? TimingPointCode { get; set; }
    public JourneyStopType JourneyStopType { get; set; }
    /// <summary>
    /// Target times are never null, while expected and recorded times are. A TimeSpan may pass 24
    /// hours, so a target of 25:10 on an operation date means 01:10 the next day.
    /// </summary>
    public TimeSpan TargetArrivalTime { get; set; }
    public TimeSpan TargetDepartureTime { get; set; }
    public TimeSpan? RecordedArrivalTime { get; set; }
    public TimeSpan? RecordedDepartureTime { get; set; }
    public string? VehicleNumber { get; set; }
    public int? BlockCode { get; set; }
    public int? LineVeTagNumber { get; set; }
    public int? VejoJourneyNumber { get; set; }
    public VehicleJourneyType VehicleJourneyType { get; set; }
    public int? VejoBlockNumCode { get; set; }
    public TimeSpan? VejoDepartureTime { get; set; }
    public TimeSpan? VejoArrivalTime { get; set; }
    /// <summary>
    /// VejoTripStatusType shares the TripStopStatus enum, so it starts as UNKNOWN, that enum's
    /// first member, when a row leaves it unset.
    /// </summary>
    public TripStopStatus VejoTripStatusType { get; set; }
    public bool ExtraJourney { get; set; }
    public bool CancelledJourney { get; set; }
    /// <summary>
    /// ShowTrip has three values, TRUE, FALSE and REALTIME, so these two fields are not plain
    /// booleans.
    /// </summary>
    public ShowTrip ShowCancelledTrip { get; set; }
    public ShowTrip ShowFlexibleTrip { get; set; }
    public bool Monitored { get; set; }
    /// <summary>
    /// MonitoringError defaults to NONE, the member whose Description is empty.
    /// </summary>
    public MonitoringError MonitoringError { get; set; }
    public bool ExtraCall { get; set; }
    public bool CancelledCall { get; set; }
    public string? AimedQuayRef { get; set; }
    public string? ExpectedQuayRef { get; set; }
    public string? ActualQuayRef { get; set; }
    public Occupancy Occupancy { get; set; }
    public string? LineDestColor { get; set; }
    public string? LineDestTextColor { get; set; }
    public bool GetIn { get; set; }
    public bool GetOut { get; set; }
    public string? LinePublicNumber { get; set; }
    public bool PlannedMonitored { get; set; }
    public TransportType TransportType { get; set; }
    public string? QuayCode { get; set; }
    public string? RelevantDestNameDetail { get; set; }
    public string? DestinationName { get; set; }
    public string? DestinationDetail { get; set; }
    public bool PredictionInaccurate { get; set; }
    public string? SituationRef { get; set; }
}
