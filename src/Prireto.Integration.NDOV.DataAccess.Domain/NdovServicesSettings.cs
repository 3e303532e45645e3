namespace Prireto.Integration.NDOV.DataAccess.Domain;

/// <summary>
/// Settings of the NDOV services, handed in by the caller through INdovServicesSettingsProvider.
/// </summary>
public class NdovServicesSettings
{
    /// <summary>
    /// Time zone key (IANA or Windows, such as "Europe/Amsterdam") in which stored timetable dates
    /// are local wall-clock time.
    /// </summary>
    public string TimeZoneInfo { get; set; } = string.Empty;

    public NdovDatabaseSettings Database { get; set; } = new();
}

public class NdovDatabaseSettings
{
    public NdovDataRetentionSettings DataRetention { get; set; } = new();
}

public class NdovDataRetentionSettings
{
    /// <summary>
    /// Rows older than this many months are deleted by CleanupOldDataAsync.
    /// </summary>
    public int MaxDataAgeMonths { get; set; }
}
