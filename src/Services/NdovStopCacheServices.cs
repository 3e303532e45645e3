/*
 * Loads stops from the database into a static dictionary that ignores case, keyed by user stop
 * code, and exposes it through Stops. InitializeAsync builds a new dictionary and swaps it in, so
 * readers see either the old map or the new one, never a half-built one. RefreshAsync simply
 * repeats that load, and all instances share the one cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Interfaces;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.DataAccess.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services;

/// <summary>
/// Will cache all stops in memory for temporary access
/// </summary>
public class NdovStopCacheServices : INdovStopCacheServices
{
    private readonly ILogger<NdovStopCacheServices> _logger;

    private INdovDataContextFactory _dataContextFactory;

    /// <summary>
    /// Static and empty until the first InitializeAsync finishes, so Stops returns no entries
    /// before then.
    /// </summary>
    private static IReadOnlyDictionary<string, Stop> _stopsById
        = new Dictionary<string, Stop>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Constructor</summary>
    public NdovStopCacheServices(INdovDataContextFactory dataContextFactory, ILoggerFactory loggerFactory)
    {
        this._dataContextFactory = dataContextFactory;
        _logger = loggerFactory.CreateLogger<NdovStopCacheServices>();
    }

    /// <inheritdoc />
    public IReadOnlyDictionary<string, Stop> Stops => _stopsById;

    /// <inheritdoc />
    public async Task InitializeAsync()
    {
        await using var context = _dataContextFactory.Create(nameof(InitializeAsync));
        // Rows without a code are dropped, and each code keeps its highest Version: rows "A" v1
        // and "A" v3 yield only v3.
        var list = await context.Stops
                                .Where(x => !string.IsNullOrEmpty(x.UserStopCode))
                                .GroupBy(x => x.UserStopCode)
                                .Select(g => g.OrderByDescending(s => s.Version).First())
                                .ToListAsync();

        var newDict = list.ToDictionary(
            s => s.UserStopCode,
            s => s,
            StringComparer.OrdinalIgnoreCase);

        // Callers already holding the previous dictionary keep using it unchanged.
        Interlocked.Exchange(
            ref _stopsById,
            newDict);

        _logger.LogDebug("Stop cache loaded [{count}] stops.", newDict.Count);
    }

    /// <inheritdoc />
    public async Task RefreshAsync()
    {
        await InitializeAsync();
    }
}
