/*
 * Each fixture instance creates a fresh PostgreSQL database, builds the NDOV factory and services
 * over it the way a caller would, and creates the schema's structures before any test of the class
 * runs. The constructor has to create the database first, then the factory, then the management
 * service, because each step uses the one before. Tests run raw SQL through Execute and Scalar,
 * and each call uses its own short-lived connection. Dispose removes the database when the class
 * is done.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Npgsql;
using Prireto.Common.DataAccess.Interfaces;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services;
using Prireto.Integration.NDOV.Interfaces;

namespace NdovDataAccess.Tests;

/// <summary>
/// A database of its own on the local PostgreSQL (NDOV_TEST_CONNECTION), with the ndov schema
/// created, and the services built on it as a caller builds them.
/// </summary>
public class DatabaseFixture : IDisposable
{
    /// <summary>
    /// The fallback names no database, so Npgsql connects to the one named after the user; CREATE
    /// and DROP DATABASE run there.
    /// </summary>
    private static readonly string ServerConnection = Environment.GetEnvironmentVariable("NDOV_TEST_CONNECTION") ?? "Host=localhost;Username=postgres;Password=postgres";
    /// <summary>
    /// Format "N" gives 32 lowercase hex digits. Keeping the first 12 gives a name such as
    /// ndov_test_3f2a9c0b1d4e, which is valid without quotes.
    /// </summary>
    private readonly string _database = "ndov_test_" + Guid.NewGuid().ToString("N")[..12];

    public DatabaseFixture()
    {
        // This runs over the server connection because the new database can't be connected to
        // until it exists.
        Execute(ServerConnection, $"CREATE DATABASE {_database}");
        // Only the database changes; the host and credentials come from the server connection.
        ConnectionString = new NpgsqlConnectionStringBuilder(ServerConnection) { Database = _database }.ConnectionString;
        Factory = new NdovDataContextFactory(new ConnectionStrings(ConnectionString), new Registry(), NullLoggerFactory.Instance);
        // Settings is already set here, because property initializers run before the constructor
        // body.
        Management = new NdovDataManagementServices(Factory, new SettingsProvider(Settings), NullLoggerFactory.Instance);
        Management.CreateAllStructures();
    }

    public string ConnectionString { get; }
    public NdovServicesSettings Settings { get; } = new() { TimeZoneInfo = "Europe/Amsterdam", Database = { DataRetention = { MaxDataAgeMonths = 6 } } };
    public NdovDataContextFactory Factory { get; }
    public NdovDataManagementServices Management { get; }
    /// <summary>
    /// Each access builds a new service instance, but all of them share the one Factory and
    /// Settings object.
    /// </summary>
    public NdovDataWriteServices Write => new(Factory, NullLoggerFactory.Instance);
    public NdovDataReadServices Read => new(Factory, new SettingsProvider(Settings), NullLoggerFactory.Instance);
    public NdovDataStateServices State => new(Factory, NullLoggerFactory.Instance);

    public void Execute(string sql) => Execute(ConnectionString, sql);

    public object? Scalar(string sql)
    {
        using var connection = new NpgsqlConnection(ConnectionString);
        connection.Open();
        var value = new NpgsqlCommand(sql, connection).ExecuteScalar();
        // SQL NULL comes back as DBNull, and a query with no rows gives null, so both reach the
        // test as null.
        return value is DBNull ? null : value;
    }

    public void Dispose()
    {
        // Connections the services opened stay idle in the Npgsql pool. Clearing the pools closes
        // those sessions, and WITH (FORCE) ends any that remain, so the drop doesn't fail on a
        // connected session.
        NpgsqlConnection.ClearAllPools();
        Execute(ServerConnection, $"DROP DATABASE IF EXISTS {_database} WITH (FORCE)");
    }

    private static void Execute(string connectionString, string sql)
    {
        using var connection = new NpgsqlConnection(connectionString);
        connection.Open();
        new NpgsqlCommand(sql, connection).ExecuteNonQuery();
    }

    private sealed class ConnectionStrings(string connectionString) : IConnectionStringProvider
    {
        public string GetConnectionString() => connectionString;
    }

    private sealed class Registry : IDataContextRegistry;

    private sealed class SettingsProvider(NdovServicesSettings settings) : INdovServicesSettingsProvider
    {
        public NdovServicesSettings Get() => settings;
    }
}
