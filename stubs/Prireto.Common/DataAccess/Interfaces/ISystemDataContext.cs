// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Prireto.Common.DataAccess.Domain;

namespace Prireto.Common.DataAccess.Interfaces;

/// <summary>
/// Works on a schema as a whole: its structure, its data and the scripts that make it.
/// </summary>
public interface ISystemDataContext : IDisposable, IAsyncDisposable
{
    void EnsureSchemaExists(string schemaName);

    void RunDatabaseScripts(IList<DatabaseScriptFile> scripts, bool useTransaction);

    Task RunDatabaseScriptsAsync(IList<DatabaseScriptFile> scripts, bool useTransaction);

    /// <summary>
    /// Empties every table of the schema.
    /// </summary>
    void RemoveAllData(string schemaName, bool restartIdentity);

    /// <summary>
    /// Drops the schema with everything in it.
    /// </summary>
    void RemoveAllStructures(string schemaName);

    /// <summary>
    /// Writes each table of the schema to a CSV file named after it in outputDir.
    /// </summary>
    void ExportAllData(string schemaName, string outputDir);

    /// <summary>
    /// Appends the rows of each CSV file in inputDir to the table of the schema it is named after.
    /// </summary>
    void ImportAllData(string schemaName, string inputDir);
}
