// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using System.ComponentModel;
using System.Reflection;

namespace Prireto.Common.Core.Extensions;

public static class ObjectExtensions
{
    /// <summary>
    /// The text of the value's Description attribute, or its name when it has none.
    /// </summary>
    public static string ToDescriptionString(this Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
    }

    /// <summary>
    /// Gives every DateTime property of the object the kind Utc: converted from local time when
    /// convertToUniversal is set, else only marked as Utc.
    /// </summary>
    public static void SetKindUtc(this object item, bool convertToUniversal)
    {
        foreach (var property in item.GetType().GetProperties().Where(p => p.CanWrite && (p.PropertyType == typeof(DateTime) || p.PropertyType == typeof(DateTime?))))
        {
            if (property.GetValue(item) is DateTime value)
            {
                property.SetValue(item, convertToUniversal ? value.ToUniversalTime() : DateTime.SpecifyKind(value, DateTimeKind.Utc));
            }
        }
    }
}
