// Stand-in for the maker's shared library Prireto.Common (see the README): only what this
// project calls, written from its callers.
using Microsoft.EntityFrameworkCore;
using Prireto.Common.DataAccess.Domain;

namespace Prireto.Common.DataAccess.Extensions;

public static class DbSetExtensions
{
    /// <summary>
    /// Stages the entity on the context: added when no stored row has these key values, else its
    /// values are copied onto the stored row. Nothing is written before SaveChanges.
    /// </summary>
    public static void AddOrUpdateWithKeys<T>(this DbSet<T> set, T entity, object[] keyValues, SyncStatistics? statistics) where T : class
    {
        var stored = set.Find(keyValues);
        if (stored == null)
        {
            set.Add(entity);
        }
        else
        {
            set.Entry(stored).CurrentValues.SetValues(entity);
        }
    }
}
