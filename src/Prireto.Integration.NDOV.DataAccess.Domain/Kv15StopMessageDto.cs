/*
 * A plain property bag with no behaviour. Non-nullable strings start empty and both lists start as
 * empty lists, so those fields never start as null. The nullable strings, the end time and both
 * flags start as null.
 */
namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// Stored form of one KV15 stop message (table kv15_stop_message), with its enums as text.
/// </summary>
public class Kv15StopMessageDto
{
    public string DataOwnerCode { get; set; } = string.Empty;
    public DateOnly MessageCodeDate { get; set; }
    public int MessageCodeNumber { get; set; }
    /// <summary>
    /// One message carries any number of user stop codes and line planning numbers in these two
    /// lists.
    /// </summary>
    public List<string> UserStopCodes { get; set; } = [];
    public List<string> LinePlanningNumbers { get; set; } = [];
    public string MessagePriority { get; set; } = string.Empty;
    public string MessageType { get; set; } = string.Empty;
    public string MessageDurationType { get; set; } = string.Empty;
    public DateTime MessageStartTime { get; set; }
    /// <summary>
    /// Unlike MessageStartTime, the end time may be absent.
    /// </summary>
    public DateTime? MessageEndTime { get; set; }
    public string? MessageContent { get; set; }
    public string ReasonType { get; set; } = string.Empty;
    public string SubReasonType { get; set; } = string.Empty;
    public string? ReasonContent { get; set; }
    public string EffectType { get; set; } = string.Empty;
    public string SubEffectType { get; set; } = string.Empty;
    public string? EffectContent { get; set; }
    public string MeasureType { get; set; } = string.Empty;
    public string SubMeasureType { get; set; } = string.Empty;
    public string? MeasureContent { get; set; }
    public string AdviceType { get; set; } = string.Empty;
    public string SubAdviceType { get; set; } = string.Empty;
    public string? AdviceContent { get; set; }
    public DateTime MessageTimestamp { get; set; }
    public string? MessageUrl { get; set; }
    public string? MessageTitle { get; set; }
    /// <summary>
    /// These flags are nullable, so an unset flag stays distinct from false.
    /// </summary>
    public bool? SeparateTitle { get; set; }
    public bool? ClearMessage { get; set; }
}
