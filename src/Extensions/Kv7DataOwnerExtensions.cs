/*
 * Copies a Kv7DataOwner into a Kv7DataOwnerDto, turning Code into a string with ToString and Type
 * with ToDescriptionString.
 */
using Prireto.Common.Core.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Model.Csv;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;

public static class Kv7DataOwnerExtensions
{
    public static Kv7DataOwnerDto ToKv7DataOwnerCodeDto(this Kv7DataOwner thisItem)
    {
        var result = new Kv7DataOwnerDto
        {
            Code = thisItem.Code.ToString(),
            Type = thisItem.Type.ToDescriptionString(),
            Name = thisItem.Name,
            CompanyNumber = thisItem.CompanyNumber
        };
        return result;
    }
}
