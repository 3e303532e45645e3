// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Npgsql;
using static Prireto.Common.DataAccess.PostgreSQL.PostgreSQLNaming;

namespace Prireto.Common.DataAccess.PostgreSQL;

/// <summary>
/// What the bulk builders share: the target table, the transaction, the columns of T and a binary
/// COPY that writes each value as the type of its column in the target table.
/// </summary>
public abstract class BulkBuilder<TBuilder, T>(NpgsqlConnection connection) where TBuilder : BulkBuilder<TBuilder, T> where T : class
{
    protected NpgsqlConnection Connection { get; } = connection;
    protected NpgsqlTransaction? Transaction { get; private set; }
    protected string SchemaName { get; private set; } = "public";
    protected string TableName { get; private set; } = ToSnakeCase(typeof(T).Name);
    protected HashSet<string> ExcludedColumns { get; } = new(StringComparer.OrdinalIgnoreCase);

    protected string Target => $"{Quote(SchemaName)}.{Quote(TableName)}";

    /// <summary>
    /// The temporary table rows are staged in, named after the target table.
    /// </summary>
    protected string Stage => Quote(TableName + "_stage");

    protected IReadOnlyList<(System.Reflection.PropertyInfo Property, string Column)> Columns => PostgreSQLNaming.Columns(typeof(T)).Where(c => !ExcludedColumns.Contains(c.Column)).ToList();

    public TBuilder UseTransaction(NpgsqlTransaction transaction)
    {
        Transaction = transaction;
        return (TBuilder)this;
    }

    public TBuilder Schema(string schema)
    {
        SchemaName = schema;
        return (TBuilder)this;
    }

    public TBuilder Table(string table)
    {
        TableName = table;
        return (TBuilder)this;
    }

    /// <summary>
    /// Creates the stage table with the target's columns plus stage_row, the order rows arrived
    /// in; inside a transaction it is dropped at commit.
    /// </summary>
    protected Task CreateStageAsync() => ExecuteSqlAsync(
        $"DROP TABLE IF EXISTS {Stage}; CREATE TEMP TABLE {Stage} (LIKE {Target}, stage_row bigint GENERATED ALWAYS AS IDENTITY){(Transaction == null ? "" : " ON COMMIT DROP")}");

    protected async Task CopyAsync(string destination, IAsyncEnumerable<T> rows)
    {
        var types = await GetColumnTypesAsync(Connection, Transaction, SchemaName, TableName);
        var columns = Columns;
        await using var importer = await Connection.BeginBinaryImportAsync(
            $"COPY {destination} ({string.Join(", ", columns.Select(c => Quote(c.Column)))}) FROM STDIN (FORMAT BINARY)");
        await foreach (var row in rows)
        {
            await importer.StartRowAsync();
            foreach (var (property, column) in columns)
            {
                var value = property.GetValue(row);
                if (value == null) await importer.WriteNullAsync();
                else await importer.WriteAsync(value, types[column]);
            }
        }
        await importer.CompleteAsync();
    }

    protected async Task ExecuteSqlAsync(string sql)
    {
        await using var command = new NpgsqlCommand(sql, Connection, Transaction);
        await command.ExecuteNonQueryAsync();
    }
}
