/*
 * Declares the enums behind the coded fields of the KV models. No member is given an explicit
 * value, so the first member of each is 0 and therefore the default. An unset Kv8DatedPassTime
 * thus reads UNKNOWN for TripStopStatus and Occupancy, and REGULAR for VehicleJourneyType.
 */
using System.ComponentModel;

namespace Prireto.Integration.NDOV.Model;

// Coded values of the KV6, KV8 and KV15 messages. Members are named as the messages write them;
// where a message writes a number, the Description holds that number (see ToDescriptionString).

public enum DataOwnerCode { ARR, CXX, DITP, EBS, GVB, HTM, KEOLIS, NS, OPENOV, QBUZZ, RET, SYNTUS, TESO, WSF }

public enum MessageSource { VEHICLE, SERVER }

public enum WheelChairAccessible { UNKNOWN, ACCESSIBLE, NOTACCESSIBLE }

public enum TripStopStatus { UNKNOWN, PLANNED, DRIVING, ARRIVED, PASSED, CANCEL, OFFROUTE }

public enum JourneyStopType { INTERMEDIATE, FIRST, LAST, SPLIT, JOIN, INFOPOINT }

public enum TransportType { BUS, TRAM, METRO, TRAIN, BOAT }

public enum VehicleJourneyType { REGULAR, EXTRA }

public enum ShowTrip { TRUE, FALSE, REALTIME }

/// <summary>
/// NONE carries an empty Description, so wherever Descriptions are written, a vehicle with no
/// monitoring error gives an empty value rather than the word NONE.
/// </summary>
public enum MonitoringError { [Description("")] NONE, GPSLOST, COMMSLOST, MDTLOST }

public enum Occupancy { UNKNOWN, MANY_SEATS_AVAILABLE, FEW_SEATS_AVAILABLE, STANDING_ONLY, FULL }

public enum MessagePriority { PTPROCESS, COMMERCIAL, MISC }

public enum MessageType { GENERAL, ADDITIONAL, OVERRULE, BOTTOMLINE }

public enum MessageDurationType { ENDTIME, FIRSTVEJO, REMOVE }

public enum ReasonType
{
    /// <summary>
    /// Each Description equals the member's underlying value, from 0 for Unknown to 4 for
    /// Environment, so reordering the members would make the two disagree.
    /// </summary>
    [Description("0")] Unknown,
    [Description("1")] Other,
    [Description("2")] Personnel,
    [Description("3")] Equipment,
    [Description("4")] Environment
}

public enum SubReasonType { [Description("0")] Unknown }

public enum EffectType { [Description("0")] Unknown }

public enum SubEffectType { [Description("0")] Unknown }

public enum MeasureType { [Description("0")] Unknown }

public enum SubMeasureType { [Description("0")] Unknown }

public enum AdviceType { [Description("0")] Unknown }

public enum SubAdviceType { [Description("0")] Unknown }
