// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Prireto.Common.DataAccess.Enums;

namespace Prireto.Common.DataAccess.Domain;

/// <summary>
/// One SQL script to run against the database.
/// </summary>
public class DatabaseScriptFile
{
    public string Name { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
    public DatabaseObjectType ContentType { get; set; }
}
