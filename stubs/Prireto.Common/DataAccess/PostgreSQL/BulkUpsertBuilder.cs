// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Npgsql;
using static Prireto.Common.DataAccess.PostgreSQL.PostgreSQLNaming;

namespace Prireto.Common.DataAccess.PostgreSQL;

/// <summary>
/// Upserts rows in bulk: ExecuteAsync copies them into the stage table {table}_stage and inserts
/// them from there, a row whose conflict columns are stored updating the stored row; of rows
/// that share those columns the last one wins. ExecuteUpsertOnlyAsync does the same from an
/// existing source table named by WithLatestSource.
/// </summary>
public class BulkUpsertBuilder<T>(NpgsqlConnection connection) : BulkBuilder<BulkUpsertBuilder<T>, T>(connection) where T : class
{
    private readonly List<string> _conflictColumns = [];
    private readonly HashSet<string> _preserveWhenNull = [];
    private readonly Dictionary<string, string> _computedColumns = [];
    private bool _onlyWhenChanged;
    private bool _preserveWhenOlder;
    private Func<NpgsqlConnection, NpgsqlTransaction, Task>? _afterUpsert;
    private string _source = string.Empty;
    private string _orderBy = Quote("stage_row");

    public BulkUpsertBuilder<T> OnConflict(params string[] columns)
    {
        _conflictColumns.AddRange(columns);
        return this;
    }

    /// <summary>
    /// A null in these columns keeps the stored value.
    /// </summary>
    public BulkUpsertBuilder<T> PreserveExistingWhenNull(params string[] columns)
    {
        _preserveWhenNull.UnionWith(columns);
        return this;
    }

    /// <summary>
    /// Leaves a stored row untouched when none of its updated columns would get another value;
    /// these columns are compared on the value they would get, so a null kept by
    /// PreserveExistingWhenNull is no change.
    /// </summary>
    public BulkUpsertBuilder<T> UpdateOnlyWhenChanged(params string[] columns)
    {
        _onlyWhenChanged = true;
        return this;
    }

    public BulkUpsertBuilder<T> ExcludeColumns(params string[] columns)
    {
        ExcludedColumns.UnionWith(columns);
        return this;
    }

    /// <summary>
    /// Runs after the upsert, on the same connection and transaction, while the stage table exists.
    /// </summary>
    public BulkUpsertBuilder<T> AfterUpsert(Func<NpgsqlConnection, NpgsqlTransaction, Task> callback)
    {
        _afterUpsert = callback;
        return this;
    }

    /// <summary>
    /// Takes the rows from the source table, per conflict key the one with the highest orderBy.
    /// </summary>
    public BulkUpsertBuilder<T> WithLatestSource(string sourceTable, string orderBy)
    {
        _source = sourceTable;
        _orderBy = orderBy;
        return this;
    }

    /// <summary>
    /// Fills the column with the SQL expression over the source row instead of a source column.
    /// </summary>
    public BulkUpsertBuilder<T> WithComputedColumn(string column, string sqlExpression)
    {
        _computedColumns[column] = sqlExpression;
        return this;
    }

    /// <summary>
    /// A source row older than the stored one, by the orderBy of WithLatestSource, does not
    /// update it.
    /// </summary>
    public BulkUpsertBuilder<T> PreserveExistingWhenOlder()
    {
        _preserveWhenOlder = true;
        return this;
    }

    public async Task ExecuteAsync(IAsyncEnumerable<T> rows)
    {
        await CreateStageAsync();
        await CopyAsync(Stage, rows);
        await ExecuteSqlAsync(UpsertSql(Stage));
        if (_afterUpsert != null) await _afterUpsert(Connection, Transaction!);
        if (Transaction == null) await ExecuteSqlAsync($"DROP TABLE {Stage}");
    }

    public Task ExecuteUpsertOnlyAsync() => ExecuteSqlAsync(UpsertSql(_source));

    private string UpsertSql(string source)
    {
        var columns = Columns.Select(c => c.Column).ToList();
        var keys = string.Join(", ", _conflictColumns.Select(Quote));
        var selected = columns.Select(c => _computedColumns.TryGetValue(c, out var expression) ? $"{expression} AS {Quote(c)}" : Quote(c));
        var updated = columns.Except(_conflictColumns).ToList();
        string NewValue(string c) => _preserveWhenNull.Contains(c) ? $"COALESCE(EXCLUDED.{Quote(c)}, t.{Quote(c)})" : $"EXCLUDED.{Quote(c)}";

        var conditions = new List<string>();
        if (_preserveWhenOlder) conditions.Add($"(t.{_orderBy} IS NULL OR EXCLUDED.{_orderBy} >= t.{_orderBy})");
        if (_onlyWhenChanged) conditions.Add($"({string.Join(", ", updated.Select(c => $"t.{Quote(c)}"))}) IS DISTINCT FROM ({string.Join(", ", updated.Select(NewValue))})");

        var action = updated.Count == 0
            ? "DO NOTHING"
            : $"DO UPDATE SET {string.Join(", ", updated.Select(c => $"{Quote(c)} = {NewValue(c)}"))}{(conditions.Count == 0 ? "" : " WHERE " + string.Join(" AND ", conditions))}";

        return $"INSERT INTO {Target} AS t ({string.Join(", ", columns.Select(Quote))}) " +
               $"SELECT DISTINCT ON ({keys}) {string.Join(", ", selected)} FROM {source} ORDER BY {keys}, {_orderBy} DESC NULLS LAST " +
               $"ON CONFLICT ({keys}) {action}";
    }
}
