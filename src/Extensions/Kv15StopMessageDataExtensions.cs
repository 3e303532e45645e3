/*
 * Copies a Kv15StopMessageData into a new Kv15StopMessageDto field by field, turning typed values
 * into text on the way.
 */
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Xml;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv15StopMessageDataExtensions
{
    /// <summary>
    /// thisItem is dereferenced without a check, so a null receiver throws NullReferenceException
    /// before any DTO is built.
    /// </summary>
    public static Kv15StopMessageDto ToKv15StopMessageDto(this Kv15StopMessageData thisItem)
    {
        // Two text conversions are mixed here. MessagePriority, MessageType and ReasonType use
        // ToString, which for an enum yields the member name: a member named X becomes "X". The
        // other typed fields go through ToDescriptionString. Moving a field from one conversion to
        // the other changes the text the DTO carries.
        var result = new Kv15StopMessageDto
        {
            DataOwnerCode = thisItem.DataOwnerCode,
            MessageCodeDate = thisItem.MessageCodeDate,
            MessageCodeNumber = thisItem.MessageCodeNumber,
            UserStopCodes = thisItem.UserStopCodes,
            LinePlanningNumbers = thisItem.LinePlanningNumbers,
            MessagePriority = thisItem.MessagePriority.ToString(),
            MessageType = thisItem.MessageType.ToString(),
            MessageDurationType = thisItem.MessageDurationType.ToDescriptionString(),
            MessageStartTime = thisItem.MessageStartTime,
            MessageEndTime = thisItem.MessageEndTime,
            MessageContent = thisItem.MessageContent,
            ReasonType = thisItem.ReasonType.ToString(),
            SubReasonType = thisItem.SubReasonType.ToDescriptionString(),
            ReasonContent = thisItem.ReasonContent,
            EffectType = thisItem.EffectType.ToDescriptionString(),
            SubEffectType = thisItem.SubEffectType.ToDescriptionString(),
            EffectContent = thisItem.EffectContent,
            MeasureType = thisItem.MeasureType.ToDescriptionString(),
            SubMeasureType = thisItem.SubMeasureType.ToDescriptionString(),
            MeasureContent = thisItem.MeasureContent,
            AdviceType = thisItem.AdviceType.ToDescriptionString(),
            SubAdviceType = thisItem.SubAdviceType.ToDescriptionString(),
            AdviceContent = thisItem.AdviceContent,
            MessageTimestamp = thisItem.MessageTimestamp,
            MessageUrl = thisItem.MessageUrl,
            MessageTitle = thisItem.MessageTitle,
            SeparateTitle = thisItem.SeparateTitle,
            ClearMessage = thisItem.ClearMessage,
        };

        return result;
    }
}
