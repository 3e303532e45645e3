/*
 * Base for data services that holds the injected data context factory and exposes its readable
 * connection string, handing the logger factory to the shared base class.
 */
using Prireto.Common.DataAccess.PostgreSQL;

using Microsoft.Extensions.Logging;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Interfaces;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.AppCode
{
	public class NdovDataServiceBase : DataAccessServicesBase
	{
		public NdovDataServiceBase(INdovDataContextFactory dataContextFactory, ILoggerFactory loggerFactory) : base(loggerFactory)
        {
            DataContextFactory = dataContextFactory;
		}

        protected INdovDataContextFactory DataContextFactory { get; }

        /// <summary>
        /// Not cached: each read calls the factory again.
        /// </summary>
        protected string ReadableConnectionString
        {
            get
            {
                return DataContextFactory.GetReadableConnectionString();
            }
        }
	}
}
