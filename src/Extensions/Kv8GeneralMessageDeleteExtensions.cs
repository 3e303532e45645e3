/*
 * Copies a Kv8GeneralMessageDelete into a Kv8GeneralMessageDeleteDto, stringifying DataOwnerCode
 * and TimingPointDataOwnerCode.
 */
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv8GeneralMessageDeleteExtensions
{
    public static Kv8GeneralMessageDeleteDto ToKv8GeneralMessageDeleteDto(this Kv8GeneralMessageDelete thisItem)
    {
        var result = new Kv8GeneralMessageDeleteDto
        {
            DataOwnerCode = thisItem.DataOwnerCode.ToString(),
            MessageCodeDate = thisItem.MessageCodeDate,
            MessageCodeNumber = thisItem.MessageCodeNumber,
            TimingPointDataOwnerCode = thisItem.TimingPointDataOwnerCode.ToString(),
            TimingPointCode = thisItem.TimingPointCode,
            QuayCode = thisItem.QuayCode
        };
        return result;
    }
}
