// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.DataAccess.Domain;

/// <summary>
/// Counts of a synchronisation; no caller of this project reads one, so it holds nothing here.
/// </summary>
public class SyncStatistics
{
}
