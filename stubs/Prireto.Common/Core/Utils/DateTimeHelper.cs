// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.Core.Utils;

public static class DateTimeHelper
{
    /// <summary>
    /// Whole minutes from the current time in the given zone to the value: negative when the value
    /// lies in the past.
    /// </summary>
    public static int GetCurrentMinuteDifferenceOnTimezone(DateTimeOffset value, string timeZoneKey)
    {
        var now = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, TimeZoneInfo.FindSystemTimeZoneById(timeZoneKey));
        return (int)(value - now).TotalMinutes;
    }
}
