/*
 * Contract for a factory that opens data contexts and system data contexts, each tagged with an
 * optional caller member name, and reports the schema name and a readable connection string.
 */
using Prireto.Common.DataAccess.Interfaces;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.AppCode;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Interfaces;

public interface INdovDataContextFactory
{
    NdovDataContext Create(string callerMemberName = "");

    ISystemDataContext CreateSystemDataContext(string callerMemberName = "");

    string GetReadableConnectionString();

    string GetSchemaName();
}
