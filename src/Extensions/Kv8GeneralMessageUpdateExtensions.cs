/*
 * Flattens a Kv8GeneralMessageUpdate into a Kv8GeneralMessageUpdateDto. DataOwnerCode and
 * MessageType are rendered with ToString. The reason, effect, measure and advice types and
 * subtypes, plus duration, overview display, priority and original source, go through
 * ToDescriptionString. Text, times and references are copied unchanged.
 */
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv8GeneralMessageUpdateExtensions
{
    public static Kv8GeneralMessageUpdateDto ToKv8GeneralMessageUpdateDto(this Kv8GeneralMessageUpdate thisItem)
    {
        var result = new Kv8GeneralMessageUpdateDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            MessageCodeDate = thisItem.MessageCodeDate,
            MessageCodeNumber = thisItem.MessageCodeNumber,
            MessageType = thisItem.MessageType.ToString(),
            QuayCode = thisItem.QuayCode,
            MessageDurationType = thisItem.MessageDurationType.ToDescriptionString(),
            MessageStartTime = thisItem.MessageStartTime,
            MessageEndTime = thisItem.MessageEndTime,
            MessageContent = thisItem.MessageContent,
            ReasonType = thisItem.ReasonType.ToDescriptionString(),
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
            MessageTimeStamp = thisItem.MessageTimeStamp,
            OriginalMessageCodeDate = thisItem.OriginalMessageCodeDate,
            OriginalMessageCodeNumber = thisItem.OriginalMessageCodeNumber,
            MessageTitle = thisItem.MessageTitle,
            SeparateTitle = thisItem.SeparateTitle,
            ShowOverviewDisplay = thisItem.ShowOverviewDisplay.ToDescriptionString(),
            ClearMessage = thisItem.ClearMessage,
            MessagePriority = thisItem.MessagePriority.ToDescriptionString(),
            OriginalMessageSource = thisItem.OriginalMessageSource.ToDescriptionString(),
            SituationRef = thisItem.SituationRef
        };
        return result;
    }
}
