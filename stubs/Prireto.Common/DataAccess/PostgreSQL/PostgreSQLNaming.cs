// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using System.Reflection;
using System.Text;
using Npgsql;

namespace Prireto.Common.DataAccess.PostgreSQL;

/// <summary>
/// How entities meet tables: the one naming rule that the EF model and the bulk builders share,
/// and the column types as the catalog states them.
/// </summary>
public static class PostgreSQLNaming
{
    /// <summary>
    /// VehicleNumber gives vehicle_number, RDX gives rdx, LastUpdateTimeStamp gives
    /// last_update_time_stamp.
    /// </summary>
    public static string ToSnakeCase(string name)
    {
        var result = new StringBuilder();
        for (var i = 0; i < name.Length; i++)
        {
            var upper = char.IsUpper(name[i]);
            if (upper && i > 0 && (!char.IsUpper(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]))))
            {
                result.Append('_');
            }
            result.Append(char.ToLowerInvariant(name[i]));
        }
        return result.ToString();
    }

    public static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

    /// <summary>
    /// The public instance properties of the type with their column names.
    /// </summary>
    public static IReadOnlyList<(PropertyInfo Property, string Column)> Columns(Type type)
    {
        return type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p => (p, ToSnakeCase(p.Name))).ToList();
    }

    /// <summary>
    /// The data type name of each column of the table, as writers must send values to it.
    /// </summary>
    public static async Task<Dictionary<string, string>> GetColumnTypesAsync(NpgsqlConnection connection, NpgsqlTransaction? transaction, string schema, string table)
    {
        await using var command = new NpgsqlCommand(
            "SELECT attname, format_type(atttypid, NULL) FROM pg_attribute WHERE attrelid = to_regclass(@name) AND attnum > 0 AND NOT attisdropped",
            connection, transaction);
        command.Parameters.AddWithValue("name", $"{Quote(schema)}.{Quote(table)}");
        var types = new Dictionary<string, string>();
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            types[reader.GetString(0)] = reader.GetString(1);
        }
        return types;
    }
}
