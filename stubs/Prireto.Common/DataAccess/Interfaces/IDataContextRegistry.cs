// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.DataAccess.Interfaces;

/// <summary>
/// Handed in by the caller and passed on to every context; the stand-in asks nothing of it.
/// </summary>
public interface IDataContextRegistry
{
}
