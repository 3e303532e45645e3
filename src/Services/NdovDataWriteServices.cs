/*
 * Writes NDOV real-time messages (KV6, KV15, KV8) and timetable entities to PostgreSQL, and
 * refreshes the materialized views built from them. Each save method opens its own short-lived
 * data context from the factory and hands the input to one repository call. It times the work for
 * debug logs and turns any exception into a failed Response<bool> instead of rethrowing. The only
 * state the methods share is the logger and the context factory. RunInitialScriptsAsync differs:
 * it uses a system data context and lets exceptions reach the caller.
 */
using Prireto.Common.Core;
using Prireto.Common.DataAccess.Domain;
using Prireto.Common.DataAccess.Enums;
using Prireto.Common.DataAccess.Extensions;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.DataAccess.Interfaces;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.AppCode;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Extensions;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Interfaces;
using Prireto.Integration.NDOV.Domain.TimeTable;
using Prireto.Integration.NDOV.Model.Csv;
using Prireto.Integration.NDOV.Model.Xml;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services;

/// <summary>
/// Stateless apart from the injected factory and logger, so one instance can serve many calls;
/// every call gets a fresh context that is disposed before the call returns.
/// </summary>
public class NdovDataWriteServices : NdovDataServiceBase, INdovDataWriteServices
{
    /// <summary>
    /// Logger for this class, used for the per-call debug timings and for the error entries written
    /// before a failure response is returned.
    /// </summary>
    private readonly ILogger<NdovDataWriteServices> _logger;

    /// <summary>
    /// The same factory and logger factory go to the base class, which exposes the factory as
    /// DataContextFactory; the logger here is created with this class as its category.
    /// </summary>
    public NdovDataWriteServices(INdovDataContextFactory dataContextFactory, ILoggerFactory loggerFactory) : base(dataContextFactory, loggerFactory)
    {
        _logger = loggerFactory.CreateLogger<NdovDataWriteServices>();
    }

    #region KV6 & KV15
    /// <summary>
    /// Passes the whole list and the version string to one repository call. No SaveChanges appears
    /// here, so whatever is persisted is done inside AddOrUpdateKv6InfoListAsync.
    /// </summary>
    public async Task<Response<bool>> SaveKv6PosInfoListAsync(IList<Kv6PosInfo> kv6PosInfoList, string version)
    {
        try
        {
            // The using declaration sits inside the try block, so the context is disposed when the
            // try block is left, on success and on exception alike, before the catch block runs.
            await using var repo = DataContextFactory.Create("SaveKv6PosInfoListAsync");
            await repo.AddOrUpdateKv6InfoListAsync(kv6PosInfoList, version);

            // On success the value is true and the message is an empty string; the caller checks
            // the Response rather than catching exceptions.
            return Response<bool>.Success(true, "", "SaveKv6PosInfoListAsync");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error on SaveKv6PosInfoListAsync with exception: [{exceptionMessage}]", ex.Message);
            // Failures come back as value false, with the exception message embedded in the
            // response text and also sent to the error log.
            return Response<bool>.Error(false, $"Error on SaveKv6PosInfoListAsync with exception: [{ex.Message}]", nameof(SaveKv6PosInfoListAsync));
        }
    }

    /// <summary>
    /// Synchronous twin of SaveKv15StopMessageAsync; the two must stay identical in mapping and key
    /// choice, or the sync and async paths will store the same message differently.
    /// </summary>
    public Response<bool> SaveKv15StopMessage(Kv15StopMessageData kv15StopMessage)
    {
        _logger.LogDebug("SaveKv15StopMessage -> ItemCount: [1]");

        try
        {
            // The timing covers context creation, DTO mapping and the database write, not just the
            // save itself.
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            using var repo = DataContextFactory.Create("SaveKv15StopMessage");
            // The incoming message is mapped to the stored DTO first, and the key values below are
            // read from that DTO, not from the input object.
            var item = kv15StopMessage.ToKv15StopMessageDto();
            // DataOwnerCode, MessageCodeDate and MessageCodeNumber together form the key this
            // upsert matches on. Changing the set or the order of these three values changes which
            // stored row a message is matched against.
            repo.StopMessages.AddOrUpdateWithKeys(item, new object[] { item.DataOwnerCode, item.MessageCodeDate, item.MessageCodeNumber }, null);
            // This call writes the staged item; if it is removed, the item is dropped when the
            // context is disposed.
            repo.SaveChanges();

            stopWatch.Stop();
            _logger.LogDebug("SaveKv15StopMessage -> Saved [1] item in [{executionTime}] ms", stopWatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveKv15StopMessage");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error on SaveKv15StopMessage with exception: [{exceptionMessage}]", ex.Message);
            return Response<bool>.Error(false, $"Error on SaveKv15StopMessage with exception: [{ex.Message}]", nameof(SaveKv15StopMessage));
        }
    }

    /// <summary>
    /// Async form of the stop-message save; same key triple, but the write uses SaveChangesAsync so
    /// the calling thread is not blocked.
    /// </summary>
    public async Task<Response<bool>> SaveKv15StopMessageAsync(Kv15StopMessageData kv15StopMessage)
    {
        _logger.LogDebug("SaveKv15StopMessageAsync -> ItemCount: [1]");

        try
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            await using var repo = DataContextFactory.Create("SaveKv15StopMessageAsync");
            var item = kv15StopMessage.ToKv15StopMessageDto();
            repo.StopMessages.AddOrUpdateWithKeys(item, new object[] { item.DataOwnerCode, item.MessageCodeDate, item.MessageCodeNumber }, null);
            await repo.SaveChangesAsync();

            stopWatch.Stop();
            _logger.LogDebug("SaveKv15StopMessageAsync -> Saved [1] item in [{executionTime}] ms", stopWatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveKv15StopMessageAsync");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error on SaveKv15StopMessageAsync with exception: [{exceptionMessage}]", ex.Message);
            return Response<bool>.Error(false, $"Error on SaveKv15StopMessageAsync with exception: [{ex.Message}]", nameof(SaveKv15StopMessageAsync));
        }
    }
    #endregion

    /// <summary>
    /// KV8 dated pass times are written in one repository call with the whole list; there is no
    /// per-item logging or timing here.
    /// </summary>
    public async Task<Response<bool>> SaveKv8DatedPassTimeAsync(IList<Kv8DatedPassTime> datedPassTimes)
    {
        try
        {
            await using var repo = DataContextFactory.Create("SaveKv8DatedPassTimeAsync");
            await repo.AddOrUpdateKv8DatedPassTimesAsync(datedPassTimes);

            return Response<bool>.Success(true, "", "SaveKv8DatedPassTimeAsync");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error on SaveKv8DatedPassTimeAsync with exception: [{exceptionMessage}]", ex.Message);
            return Response<bool>.Error(false, $"Error on SaveKv8DatedPassTimeAsync with exception: [{ex.Message}]", nameof(SaveKv8DatedPassTimeAsync));
        }
    }

    /// <summary>
    /// Single-entity save; the logged total is always 1 because exactly one Agency is passed.
    /// </summary>
    public async Task<Response<bool>> SaveAgencyAsync(Agency agency)
    {
        _logger.LogDebug("SaveAgencyAsync");
        _logger.LogDebug("Total {type}: [1]", "Agency");

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveAgencyAsync");
            await repo.AddOrUpdateAgencyAsync(agency);

            stopwatch.Stop();

            _logger.LogDebug("SaveAgencyAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveAgencyAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveAgencyAsync. [{message}]", e.Message);
            // This Error overload takes only the message and the operation name, unlike the KV
            // methods above, which also pass an explicit false value.
            return Response<bool>.Error(e.Message, "SaveAgencyAsync");
        }
    }

    /// <summary>
    /// Takes the generic DataObjects list, so no item count is logged; the repository extension
    /// decides which entries count as blocks.
    /// </summary>
    public async Task<Response<bool>> SaveBlocksAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveBlocksAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveBlocksAsync");
            await repo.AddOrUpdateBlocksAsync(dataObjects);

            stopwatch.Stop();
            _logger.LogDebug("SaveBlocksAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveBlocksAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveBlocksAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveBlocksAsync");
        }
    }

    /// <summary>
    /// Same pattern as SaveBlocksAsync, with the vehicle-type repository call.
    /// </summary>
    public async Task<Response<bool>> SaveVehicleTypesAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveVehicleTypesAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveVehicleTypesAsync");
            await repo.AddOrUpdateVehicleTypesAsync(dataObjects);

            stopwatch.Stop();
            _logger.LogDebug("SaveVehicleTypesAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveVehicleTypesAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveVehicleTypesAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveVehicleTypesAsync");
        }
    }

    /// <summary>
    /// concessions.Count is read before the try block, so a null list throws out of this method
    /// instead of coming back as an Error response.
    /// </summary>
    public async Task<Response<bool>> SaveConcessionsAsync(IList<Concession> concessions)
    {
        _logger.LogDebug("SaveConcessionsAsync");
        // The count is logged before any database work, so it appears in the log even when the
        // save later fails.
        _logger.LogDebug("Total {type}: [{count}]", "Concession", concessions.Count);

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveConcessionsAsync");
            await repo.AddOrUpdateConcessionsAsync(concessions);

            stopwatch.Stop();

            _logger.LogDebug("SaveConcessionsAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveConcessionsAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveConcessionsAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveConcessionsAsync");
        }
    }

    /// <summary>
    /// Same structure as SaveConcessionsAsync; the line count is also read outside the try block,
    /// with the same result for a null list.
    /// </summary>
    public async Task<Response<bool>> SaveLinesAsync(IList<Line> lines)
    {
        _logger.LogDebug("SaveLinesAsync");
        _logger.LogDebug("Total {type}: [{count}]", "Line", lines.Count);

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveLinesAsync");
            await repo.AddOrUpdateLinesAsync(lines);

            stopwatch.Stop();

            _logger.LogDebug("SaveLinesAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveLinesAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveLinesAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveLinesAsync");
        }
    }

    /// <summary>
    /// Routes come from the shared DataObjects list; like the other DataObjects saves, each call
    /// opens and disposes its own context, so results do not depend on what order the callers use.
    /// </summary>
    public async Task<Response<bool>> SaveRoutesAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveRoutesAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveRoutesAsync");
            await repo.AddOrUpdateRoutesAsync(dataObjects);

            stopwatch.Stop();

            _logger.LogDebug("SaveRoutesAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveRoutesAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveRoutesAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveRoutesAsync");
        }
    }

    /// <summary>
    /// Stops come from the same DataObjects input; the repository extension does the selection and
    /// the upsert.
    /// </summary>
    public async Task<Response<bool>> SaveStopsAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveStopsAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveStopsAsync");
            await repo.AddOrUpdateStopsAsync(dataObjects);

            stopwatch.Stop();

            _logger.LogDebug("SaveStopsAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveStopsAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveStopsAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveStopsAsync");
        }
    }

    /// <summary>
    /// Journeys are saved from the same input through their own repository call, in a separate
    /// context from the other saves.
    /// </summary>
    public async Task<Response<bool>> SaveJourneysAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveJourneysAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveJourneysAsync");
            await repo.AddOrUpdateJourneysAsync(dataObjects);

            stopwatch.Stop();

            _logger.LogDebug("SaveJourneysAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveJourneysAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveJourneysAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveJourneysAsync");
        }
    }

    /// <summary>
    /// Journey patterns follow the same open-save-dispose cycle; a failure affects only this call's
    /// result.
    /// </summary>
    public async Task<Response<bool>> SaveJourneyPatternsAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveJourneyPatternsAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveJourneyPatternsAsync");
            await repo.AddOrUpdateJourneyPatternsAsync(dataObjects);

            stopwatch.Stop();

            _logger.LogDebug("SaveJourneyPatternsAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveJourneyPatternsAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveJourneyPatternsAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveJourneyPatternsAsync");
        }
    }

    /// <summary>
    /// Destination displays are saved the same way; the elapsed time logged at debug level includes
    /// creating the context.
    /// </summary>
    public async Task<Response<bool>> SaveDestinationDisplaysAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveDestinationDisplaysAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();

            await using var repo = DataContextFactory.Create("SaveDestinationDisplaysAsync");
            await repo.AddOrUpdateDestinationDisplaysAsync(dataObjects);

            stopwatch.Stop();

            _logger.LogDebug("SaveDestinationDisplaysAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveDestinationDisplaysAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveDestinationDisplaysAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveDestinationDisplaysAsync");
        }
    }

    /// <summary>
    /// Shapes are saved through their own repository call; a failure here is reported only in this
    /// method's response.
    /// </summary>
    public async Task<Response<bool>> SaveShapesAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveShapesAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();
            
            await using var repo = DataContextFactory.Create("SaveShapesAsync");
            await repo.AddOrUpdateShapesAsync(dataObjects);
            
            stopwatch.Stop();

            _logger.LogDebug("SaveShapesAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveShapesAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveShapesAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveShapesAsync");
        }
    }

    /// <summary>
    /// Stop times go through the same steps; the result is true only when AddOrUpdateStopTimesAsync
    /// completes without throwing.
    /// </summary>
    public async Task<Response<bool>> SaveStopTimesAsync(IReadOnlyList<DataObjects> dataObjects)
    {
        _logger.LogDebug("SaveStopTimesAsync");

        try
        {
            var stopwatch = Stopwatch.StartNew();
            
            await using var repo = DataContextFactory.Create("SaveStopTimesAsync");
            await repo.AddOrUpdateStopTimesAsync(dataObjects);
            
            stopwatch.Stop();

            _logger.LogDebug("SaveStopTimesAsync elapsed in [{elapsed}] ms", stopwatch.ElapsedMilliseconds);

            return Response<bool>.Success(true, "", "SaveStopTimesAsync");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error on SaveStopTimesAsync. [{message}]", e.Message);
            return Response<bool>.Error(e.Message, "SaveStopTimesAsync");
        }
    }

    /// <summary>
    /// Refreshes three materialized views so they are rebuilt from the rows saved at that moment.
    /// There is no try/catch here, so a failed refresh surfaces as an exception to the caller
    /// rather than as a Response.
    /// </summary>
    public async Task RunInitialScriptsAsync(bool isConcurrent = false)
    {
        // Uses the factory's system data context instead of the regular one used by the save
        // methods.
        await using var systemRepo = DataContextFactory.CreateSystemDataContext("RunInitialScriptsAsync");

        var databaseScripts = new List<DatabaseScriptFile>
        {
            new()
            {
                // With isConcurrent true the statement reads REFRESH MATERIALIZED VIEW
                // CONCURRENTLY ndov.trip_stop_info. In PostgreSQL that keeps the view readable
                // during the refresh but needs a unique index on it. With false, the empty string
                // leaves only a doubled space, which SQL ignores.
                Content = $"REFRESH MATERIALIZED VIEW { (isConcurrent ? "CONCURRENTLY" : "")} ndov.trip_stop_info",
                ContentType = DatabaseObjectType.Function,
                Name = "Update Trip Stop Info"
            },
            new()
            {
                Content = $"REFRESH MATERIALIZED VIEW { (isConcurrent ? "CONCURRENTLY" : "")} ndov.route_destinations",
                ContentType = DatabaseObjectType.Function,
                Name = "Update Route Destinations"
            },
            new()
            {
                Content = $"REFRESH MATERIALIZED VIEW { (isConcurrent ? "CONCURRENTLY" : "")} ndov.trip_stops_with_destinations",
                ContentType = DatabaseObjectType.Function,
                Name = "Update Trip Stops with Destinations"
            }
        };

        // The three scripts are listed as trip_stop_info, route_destinations, then
        // trip_stops_with_destinations; keep that order if a later view reads an earlier one.
        await systemRepo.RunDatabaseScriptsAsync(databaseScripts, true);
    }
}
