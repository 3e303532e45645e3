// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Npgsql;
using static Prireto.Common.DataAccess.PostgreSQL.PostgreSQLNaming;

namespace Prireto.Common.DataAccess.PostgreSQL.Extensions;

public static class NpgsqlConnectionExtensions
{
    /// <summary>
    /// Inserts the entity into the table, or updates the stored row with the same key column.
    /// </summary>
    public static async Task AddOrUpdateAsync<T>(this NpgsqlConnection connection, T entity, string schema, string table, string keyColumn) where T : class
    {
        var types = await GetColumnTypesAsync(connection, null, schema, table);
        var columns = Columns(typeof(T));
        var updates = columns.Where(c => c.Column != keyColumn).Select(c => $"{Quote(c.Column)} = EXCLUDED.{Quote(c.Column)}");
        await using var command = new NpgsqlCommand(
            $"INSERT INTO {Quote(schema)}.{Quote(table)} ({string.Join(", ", columns.Select(c => Quote(c.Column)))}) " +
            $"VALUES ({string.Join(", ", columns.Select((_, i) => "@p" + i))}) " +
            $"ON CONFLICT ({Quote(keyColumn)}) DO UPDATE SET {string.Join(", ", updates)}",
            connection);
        for (var i = 0; i < columns.Count; i++)
        {
            command.Parameters.Add(new NpgsqlParameter("p" + i, columns[i].Property.GetValue(entity) ?? DBNull.Value) { DataTypeName = types[columns[i].Column] });
        }
        await command.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// The value for a command parameter: a database null for null.
    /// </summary>
    public static object ToDbValue(this string? value) => (object?)value ?? DBNull.Value;
}
