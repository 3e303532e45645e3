// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Npgsql;
using Prireto.Common.DataAccess.Interfaces;

namespace Prireto.Common.DataAccess.Base;

/// <summary>
/// Creates the contexts of one schema over one data source, whose connections have that schema
/// first on their search path.
/// </summary>
public abstract class DataContextFactoryBase<TContext> where TContext : DbContext
{
    private readonly Lazy<NpgsqlDataSource> _dataSource;

    protected DataContextFactoryBase(IConnectionStringProvider connectionStringProvider, IDataContextRegistry dataContextRegistry, ILoggerFactory loggerFactory)
    {
        DataContextRegistry = dataContextRegistry;
        LoggerFactory = loggerFactory;
        ConnectionString = connectionStringProvider.GetConnectionString();
        _dataSource = new Lazy<NpgsqlDataSource>(() =>
        {
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString) { SearchPath = $"{GetSchemaName()},public" };
            return new NpgsqlDataSourceBuilder(builder.ConnectionString).UseLoggerFactory(LoggerFactory).Build();
        });
    }

    protected IDataContextRegistry DataContextRegistry { get; }

    protected string ConnectionString { get; }

    protected NpgsqlDataSource DataSource => _dataSource.Value;

    protected ILoggerFactory LoggerFactory { get; }

    public abstract TContext Create(string callerMemberName = "");

    public abstract ISystemDataContext CreateSystemDataContext(string callerMemberName = "");

    public abstract string GetSchemaName();

    /// <summary>
    /// The connection string without its password, fit for logs.
    /// </summary>
    public string GetReadableConnectionString()
    {
        return new NpgsqlConnectionStringBuilder(ConnectionString) { Password = null }.ConnectionString;
    }
}
