/*
 * Declares a save for each parsed feed; all return Response<bool> except RunInitialScriptsAsync,
 * which returns a bare Task. KV6 positions, KV15 messages, KV8 pass times, the agency, concessions
 * and lines come in as model objects. The NeTEx parts (blocks, vehicle types, routes, stops,
 * journeys, journey patterns, destination displays, shapes and stop times) each come in as a list
 * of whole DataObjects rather than as their own types.
 */
using Prireto.Common.Core;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.Domain.TimeTable;
using Prireto.Integration.NDOV.Model.Csv;
using Prireto.Integration.NDOV.Model.Xml;

namespace Prireto.Integration.NDOV.DataAccess.Interfaces;

public interface INdovDataWriteServices
{
    Task<Response<bool>> SaveKv6PosInfoListAsync(IList<Kv6PosInfo> kv6PosInfoList, string version);
    Response<bool> SaveKv15StopMessage(Kv15StopMessageData kv15StopMessage);
    Task<Response<bool>> SaveKv15StopMessageAsync(Kv15StopMessageData kv15StopMessage);
    Task<Response<bool>> SaveKv8DatedPassTimeAsync(IList<Kv8DatedPassTime> datedPassTimes);
    Task<Response<bool>> SaveAgencyAsync(Agency agency);
    /// <summary>
    /// A DataObjects holds frames both inside CompositeFrames and directly in Frames, so code that
    /// walks it has to read both lists.
    /// </summary>
    Task<Response<bool>> SaveBlocksAsync(IReadOnlyList<DataObjects> dataObjects);
    Task<Response<bool>> SaveVehicleTypesAsync(IReadOnlyList<DataObjects> dataObjects);
    Task<Response<bool>> SaveConcessionsAsync(IList<Concession> concessions);
    Task<Response<bool>> SaveLinesAsync(IList<Line> lines);
    Task<Response<bool>> SaveRoutesAsync(IReadOnlyList<DataObjects> dataObjects);
    Task<Response<bool>> SaveStopsAsync(IReadOnlyList<DataObjects> dataObjects);
    Task<Response<bool>> SaveJourneysAsync(IReadOnlyList<DataObjects> dataObjects);
    Task<Response<bool>> SaveJourneyPatternsAsync(IReadOnlyList<DataObjects> dataObjects);
    Task<Response<bool>> SaveDestinationDisplaysAsync(IReadOnlyList<DataObjects> dataObjects);
    Task<Response<bool>> SaveShapesAsync(IReadOnlyList<DataObjects> dataObjects);
    Task<Response<bool>> SaveStopTimesAsync(IReadOnlyList<DataObjects> dataObjects);
    Task RunInitialScriptsAsync(bool isConcurrent = false);
}
