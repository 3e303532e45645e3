// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.Extensions.Logging;
using Npgsql;
using Prireto.Common.DataAccess.Interfaces;

namespace Prireto.Common.DataAccess.PostgreSQL;

/// <summary>
/// An EF context on a PostgreSQL data source, whose tables and columns are the snake_case names of
/// the entities and their properties unless a mapping names the table.
/// </summary>
public abstract class PostgreSQLDbContext(IDataContextRegistry dataContextRegistry, string connectionString, NpgsqlDataSource dataSource, ILoggerFactory loggerFactory, string context) : DbContext
{
    public string SchemaName { get; private set; } = "public";

    protected void SetSchemaName(string schemaName) => SchemaName = schemaName;

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseNpgsql(dataSource).UseLoggerFactory(loggerFactory);
    }

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        configurationBuilder.Conventions.Add(_ => new SnakeCaseConvention());
    }

    /// <summary>
    /// An open connection from the context's data source, for the caller to dispose.
    /// </summary>
    public async Task<NpgsqlConnection> GetOpenNpgsqlDataSourceConnectionAsync() => await dataSource.OpenConnectionAsync();

    /// <summary>
    /// An open connection of its own on the connection string, for the caller to dispose.
    /// </summary>
    public async Task<DbConnection> GetOpenDbConnectionAsync()
    {
        var connection = new NpgsqlConnection(connectionString);
        await connection.OpenAsync();
        return connection;
    }

    private class SnakeCaseConvention : IModelFinalizingConvention
    {
        public void ProcessModelFinalizing(IConventionModelBuilder modelBuilder, IConventionContext<IConventionModelBuilder> context)
        {
            foreach (var entityType in modelBuilder.Metadata.GetEntityTypes())
            {
                if (entityType.GetTableNameConfigurationSource() != ConfigurationSource.Explicit)
                {
                    entityType.SetTableName(PostgreSQLNaming.ToSnakeCase(entityType.GetTableName()!));
                }
                foreach (var property in entityType.GetProperties())
                {
                    property.SetColumnName(PostgreSQLNaming.ToSnakeCase(property.Name));
                }
            }
        }
    }
}
