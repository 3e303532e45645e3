// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Npgsql;

namespace Prireto.Common.DataAccess.PostgreSQL;

/// <summary>
/// Inserts rows in bulk by a binary COPY straight into the table.
/// </summary>
public class BulkInsertBuilder<T>(NpgsqlConnection connection) : BulkBuilder<BulkInsertBuilder<T>, T>(connection) where T : class
{
    private bool _truncate;

    /// <summary>
    /// Copies the rows straight into the table; every caller asks for it, and it is the only way
    /// this stand-in writes.
    /// </summary>
    public BulkInsertBuilder<T> DirectCopy() => this;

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
        await CopyAsync(Target, rows);
    }
}
