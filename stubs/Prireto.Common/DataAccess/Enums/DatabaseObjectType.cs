// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.

namespace Prireto.Common.DataAccess.Enums;

/// <summary>
/// The kind of object a script makes; this project names only Function.
/// </summary>
public enum DatabaseObjectType
{
    Function
}
