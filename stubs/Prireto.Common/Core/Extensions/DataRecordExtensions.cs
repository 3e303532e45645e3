// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using System.Data;

namespace Prireto.Common.Core.Extensions;

/// <summary>
/// Typed readers by column name or ordinal; the nullable ones give null for a database null.
/// </summary>
public static class DataRecordExtensions
{
    public static string GetString(this IDataRecord record, string column) => record.GetString(record.GetOrdinal(column));

    public static int GetInteger(this IDataRecord record, string column) => record.GetInteger(record.GetOrdinal(column));

    public static TimeSpan GetTimeSpan(this IDataRecord record, string column) => record.GetTimeSpan(record.GetOrdinal(column));

    public static double? GetNullableDouble(this IDataRecord record, string column) => record.GetNullableDouble(record.GetOrdinal(column));

    public static int GetInteger(this IDataRecord record, int ordinal) => Convert.ToInt32(record.GetValue(ordinal));

    public static int? GetNullableInteger(this IDataRecord record, int ordinal) => record.IsDBNull(ordinal) ? null : record.GetInteger(ordinal);

    public static string? GetNullableString(this IDataRecord record, int ordinal) => record.IsDBNull(ordinal) ? null : record.GetString(ordinal);

    public static double? GetNullableDouble(this IDataRecord record, int ordinal) => record.IsDBNull(ordinal) ? null : Convert.ToDouble(record.GetValue(ordinal));

    /// <summary>
    /// Reads an interval or time column.
    /// </summary>
    public static TimeSpan GetTimeSpan(this IDataRecord record, int ordinal) => (TimeSpan)record.GetValue(ordinal);

    public static TimeSpan? GetNullableTimeSpan(this IDataRecord record, int ordinal) => record.IsDBNull(ordinal) ? null : record.GetTimeSpan(ordinal);

    public static DateTime? GetNullableDateTime(this IDataRecord record, int ordinal) => record.IsDBNull(ordinal) ? null : record.GetDateTime(ordinal);
}
