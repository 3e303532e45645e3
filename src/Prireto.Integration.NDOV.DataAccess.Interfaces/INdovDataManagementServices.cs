/*
 * Contract for schema-level operations: create or drop structures, clear all data, export and
 * import it through a directory, and clean up old data asynchronously with a Response result.
 */
using Prireto.Common.Core;

namespace Prireto.Integration.NDOV.DataAccess.Interfaces;

public interface INdovDataManagementServices
{
    string SchemaName { get; }
    void RemoveAllData();
    void RemoveAllStructures();
    void CreateAllStructures();
    void ExportAllData(string outputDir);
    void ImportAllData(string outputDir);
    Task<Response<bool>> CleanupOldDataAsync();
}
