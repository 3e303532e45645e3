// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Microsoft.Extensions.Logging;
using Npgsql;
using Prireto.Common.DataAccess.Domain;
using Prireto.Common.DataAccess.Interfaces;
using static Prireto.Common.DataAccess.PostgreSQL.PostgreSQLNaming;

namespace Prireto.Common.DataAccess.PostgreSQL;

/// <summary>
/// Works on whole schemas over one connection of the data source, opened when first needed.
/// </summary>
public class SystemDataContext(IDataContextRegistry dataContextRegistry, string connectionString, NpgsqlDataSource dataSource, ILoggerFactory loggerFactory, string context) : ISystemDataContext
{
    private readonly ILogger _logger = loggerFactory.CreateLogger<SystemDataContext>();
    private NpgsqlConnection? _connection;

    private NpgsqlConnection Connection => _connection ??= dataSource.OpenConnection();

    public void EnsureSchemaExists(string schemaName) => Execute($"CREATE SCHEMA IF NOT EXISTS {Quote(schemaName)}");

    public void RunDatabaseScripts(IList<DatabaseScriptFile> scripts, bool useTransaction)
    {
        using var transaction = useTransaction ? Connection.BeginTransaction() : null;
        foreach (var script in scripts)
        {
            _logger.LogInformation("Running script [{name}] for [{context}]", script.Name, context);
            Execute(script.Content, transaction);
        }
        transaction?.Commit();
    }

    public async Task RunDatabaseScriptsAsync(IList<DatabaseScriptFile> scripts, bool useTransaction)
    {
        await using var transaction = useTransaction ? await Connection.BeginTransactionAsync() : null;
        foreach (var script in scripts)
        {
            _logger.LogInformation("Running script [{name}] for [{context}]", script.Name, context);
            await using var command = new NpgsqlCommand(script.Content, Connection, transaction);
            await command.ExecuteNonQueryAsync();
        }
        if (transaction != null) await transaction.CommitAsync();
    }

    public void RemoveAllData(string schemaName, bool restartIdentity)
    {
        var tables = Tables(schemaName);
        if (tables.Count == 0) return;
        Execute($"TRUNCATE {string.Join(", ", tables.Select(t => $"{Quote(schemaName)}.{Quote(t)}"))}{(restartIdentity ? " RESTART IDENTITY" : "")} CASCADE");
    }

    public void RemoveAllStructures(string schemaName) => Execute($"DROP SCHEMA IF EXISTS {Quote(schemaName)} CASCADE");

    public void ExportAllData(string schemaName, string outputDir)
    {
        Directory.CreateDirectory(outputDir);
        foreach (var table in Tables(schemaName))
        {
            using var reader = Connection.BeginTextExport($"COPY (SELECT * FROM {Quote(schemaName)}.{Quote(table)}) TO STDOUT (FORMAT csv, HEADER)");
            File.WriteAllText(Path.Combine(outputDir, table + ".csv"), reader.ReadToEnd());
        }
    }

    public void ImportAllData(string schemaName, string inputDir)
    {
        foreach (var file in Tables(schemaName).Select(t => Path.Combine(inputDir, t + ".csv")).Where(File.Exists))
        {
            using var writer = Connection.BeginTextImport($"COPY {Quote(schemaName)}.{Quote(Path.GetFileNameWithoutExtension(file))} FROM STDIN (FORMAT csv, HEADER)");
            writer.Write(File.ReadAllText(file));
        }
    }

    public void Dispose() => _connection?.Dispose();

    public async ValueTask DisposeAsync()
    {
        if (_connection != null) await _connection.DisposeAsync();
    }

    /// <summary>
    /// The tables of the schema, partitioned ones counted once as their parent, each after the
    /// tables its foreign keys reference.
    /// </summary>
    private List<string> Tables(string schemaName)
    {
        using var command = new NpgsqlCommand(
            """
            WITH RECURSIVE tables AS (
                SELECT c.oid, c.relname FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = @schema AND c.relkind IN ('r', 'p') AND NOT c.relispartition),
            levels AS (
                SELECT oid, 0 AS level FROM tables
                UNION ALL
                SELECT f.conrelid, l.level + 1 FROM levels l JOIN pg_constraint f ON f.confrelid = l.oid AND f.contype = 'f' AND f.conrelid <> f.confrelid
                WHERE f.conrelid IN (SELECT oid FROM tables) AND l.level < (SELECT count(*) FROM tables))
            SELECT t.relname FROM tables t JOIN levels l USING (oid) GROUP BY t.relname ORDER BY max(l.level), t.relname
            """,
            Connection);
        command.Parameters.AddWithValue("schema", schemaName);
        using var reader = command.ExecuteReader();
        var tables = new List<string>();
        while (reader.Read()) tables.Add(reader.GetString(0));
        return tables;
    }

    private void Execute(string sql, NpgsqlTransaction? transaction = null)
    {
        using var command = new NpgsqlCommand(sql, Connection, transaction);
        command.ExecuteNonQuery();
    }
}
