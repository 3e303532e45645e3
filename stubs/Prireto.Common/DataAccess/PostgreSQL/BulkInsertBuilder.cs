// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Npgsql;
using static Prireto.Common.DataAccess.PostgreSQL.PostgreSQLNaming;

namespace Prireto.Common.DataAccess.PostgreSQL;

/// <summary>
/// Inserts rows in bulk: copied straight into the table with DirectCopy, else through a stage
/// table, leaving rows whose key is already stored as they are.
/// </summary>
public class BulkInsertBuilder<T>(NpgsqlConnection connection) : BulkBuilder<BulkInsertBuilder<T>, T>(connection) where T : class
{
    private bool _directCopy;
    private bool _truncate;

    public BulkInsertBuilder<T> DirectCopy()
    {
        _directCopy = true;
        return this;
    }

    /// <summary>
    /// Empties the table before the rows are written.
    /// </summary>
    public BulkInsertBuilder<T> RunTruncate()
    {
        _truncate = true;
        return this;
    }

    public async Task ExecuteAsync(IAsyncEnumerable<T> rows)
    {
        if (_truncate) await ExecuteSqlAsync($"TRUNCATE {Target}");
        if (_directCopy)
        {
            await CopyAsync(Target, rows);
            return;
        }
        await CreateStageAsync();
        await CopyAsync(Stage, rows);
        var columns = string.Join(", ", Columns.Select(c => Quote(c.Column)));
        await ExecuteSqlAsync($"INSERT INTO {Target} ({columns}) SELECT {columns} FROM {Stage} ORDER BY stage_row ON CONFLICT DO NOTHING; DROP TABLE {Stage}");
    }
}
