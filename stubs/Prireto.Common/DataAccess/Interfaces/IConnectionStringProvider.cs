// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.DataAccess.Interfaces;

/// <summary>
/// Handed in by the caller: the connection string of the database.
/// </summary>
public interface IConnectionStringProvider
{
    string GetConnectionString();
}
