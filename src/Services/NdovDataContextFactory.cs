/*
 * Builds data contexts for the "ndov" schema. Create returns the domain context and
 * CreateSystemDataContext returns the system context. Each one receives the registry, connection
 * string, data source and logger factory held by the base class, plus the caller's member name.
 */
using Prireto.Common.DataAccess.Base;
using Prireto.Common.DataAccess.Interfaces;
using Prireto.Common.DataAccess.PostgreSQL;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.AppCode;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Interfaces;
using Microsoft.Extensions.Logging;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services;

public class NdovDataContextFactory(
    IConnectionStringProvider connectionStringProvider,
    IDataContextRegistry dataContextRegistry,
    ILoggerFactory loggerFactory) : DataContextFactoryBase<NdovDataContext>(connectionStringProvider, dataContextRegistry, loggerFactory), INdovDataContextFactory
{
    public override NdovDataContext Create(string callerMemberName = "")
    {
        return new NdovDataContext(DataContextRegistry, ConnectionString, DataSource, LoggerFactory, callerMemberName);
    }

    public override ISystemDataContext CreateSystemDataContext(string callerMemberName = "")
    {
        return new SystemDataContext(DataContextRegistry, ConnectionString, DataSource, LoggerFactory, callerMemberName);
    }

    public override string GetSchemaName()
    {
        // This hard-coded name matches SchemaName in NdovDataManagementServices and the "ndov."
        // prefix in its raw SQL, so renaming the schema means changing all of them together.
        return "ndov";
    }
}
