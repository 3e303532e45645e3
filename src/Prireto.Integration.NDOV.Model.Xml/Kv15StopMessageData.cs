/*
 * Holds one parsed KV15 message: the data owner with the message's date and number, the user stops
 * and lines it concerns, and its priority, type and duration type. It also carries the start and
 * optional end, the texts, and the coded reason, effect, measure and advice, each with optional
 * free content.
 */
namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// One KV15 message about stops and lines, as sent by a data owner.
/// </summary>
public class Kv15StopMessageData
{
    /// <summary>
    /// DataOwnerCode is a plain string here, not the DataOwnerCode enum that Kv8DatedPassTime and
    /// Kv6PosInfo use, so it can hold codes the enum lacks.
    /// </summary>
    public string DataOwnerCode { get; set; } = string.Empty;
    public DateOnly MessageCodeDate { get; set; }
    public int MessageCodeNumber { get; set; }
    public List<string> UserStopCodes { get; set; } = [];
    public List<string> LinePlanningNumbers { get; set; } = [];
    public MessagePriority MessagePriority { get; set; }
    public MessageType MessageType { get; set; }
    public MessageDurationType MessageDurationType { get; set; }
    public DateTime MessageStartTime { get; set; }
    public DateTime? MessageEndTime { get; set; }
    public string? MessageContent { get; set; }
    public ReasonType ReasonType { get; set; }
    public SubReasonType SubReasonType { get; set; }
    public string? ReasonContent { get; set; }
    public EffectType EffectType { get; set; }
    public SubEffectType SubEffectType { get; set; }
    public string? EffectContent { get; set; }
    public MeasureType MeasureType { get; set; }
    public SubMeasureType SubMeasureType { get; set; }
    public string? MeasureContent { get; set; }
    public AdviceType AdviceType { get; set; }
    public SubAdviceType SubAdviceType { get; set; }
    public string? AdviceContent { get; set; }
    public DateTime MessageTimestamp { get; set; }
    public string? MessageUrl { get; set; }
    public string? MessageTitle { get; set; }
    public bool? SeparateTitle { get; set; }
    public bool? ClearMessage { get; set; }
}
