using Prireto.Integration.NDOV.DataAccess.Domain;

namespace Prireto.Integration.NDOV.DataAccess.Interfaces;

public interface INdovStopCacheServices
{
    /// <summary>
    /// One stop per user stop code, the highest Version winning, keyed without regard to case.
    /// </summary>
    IReadOnlyDictionary<string, Stop> Stops { get; }

    /// <summary>
    /// Loads the stops from the database and swaps them in as a whole.
    /// </summary>
    Task InitializeAsync();

    /// <summary>
    /// Loads the stops again.
    /// </summary>
    Task RefreshAsync();
}
