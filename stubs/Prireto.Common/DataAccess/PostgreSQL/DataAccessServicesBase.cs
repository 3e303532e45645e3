// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Microsoft.Extensions.Logging;

namespace Prireto.Common.DataAccess.PostgreSQL;

public abstract class DataAccessServicesBase
{
    protected DataAccessServicesBase(ILoggerFactory loggerFactory)
    {
        Logger = loggerFactory.CreateLogger(GetType());
    }

    protected ILogger Logger { get; }
}
