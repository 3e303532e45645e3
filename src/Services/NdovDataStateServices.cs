/*
 * Reads vehicle position records (Kv6PosInfoDto) from the PosInfoList set of a data context and
 * wraps every outcome in a Response instead of throwing. Each method creates its own context
 * through the DataContextFactory inherited from NdovDataServiceBase, passing its own name, runs
 * one or two queries, and disposes the context when its try block ends. The queries pick the
 * newest row by Timestamp, either per vehicle for the list loaders or for one vehicle number, in
 * some methods excluding or selecting rows whose MessageType is END. The four operations each come
 * as a sync and an async pair with the same query, and any exception is logged and turned into an
 * Error response carrying its message.
 */
using Prireto.Common.Core;
using Prireto.Integration.NDOV.DataAccess.Domain;
using Prireto.Integration.NDOV.DataAccess.Interfaces;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.AppCode;
using Prireto.Integration.NDOV.DataAccess.PostgreSQL.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Prireto.Integration.NDOV.DataAccess.PostgreSQL.Services;

public class NdovDataStateServices : NdovDataServiceBase, INdovDataStateServices {
  private readonly ILogger<NdovDataStateServices> _logger;

  /// <summary>
  /// Constructor
  /// </summary>
  /// <param name="dataContextFactory"></param>
  /// <param name="loggerFactory"></param>
  public NdovDataStateServices(
    INdovDataContextFactory dataContextFactory,
    ILoggerFactory loggerFactory) :
    base(dataContextFactory, loggerFactory) {
    // The typed logger comes from the same factory that is handed to the base constructor, and
    // this class writes its own debug and error entries through it.
    _logger = loggerFactory.CreateLogger<NdovDataStateServices>();
  }

  #region Sync Methods
  /// <summary>
  /// Loads the PosInfoList
  /// </summary>
  /// <returns></returns>
  public Response<IList<Kv6PosInfoDto>> LoadPosInfoList() {
    try {
      _logger.LogDebug("LoadPosInfoList started");
      System.Diagnostics.Stopwatch stopwatch = new();
      stopwatch.Start();

      // The context is disposed when the try block exits, so ToList below runs the query first and
      // the returned list no longer depends on the context.
      using var repo = DataContextFactory.Create(nameof(LoadPosInfoList));

      // Groups all rows by VehicleNumber and keeps the row with the greatest Timestamp from each
      // group, so a vehicle with rows at 10:00 and 10:05 contributes only its 10:05 row. The
      // result has one entry per vehicle, ordered by vehicle number. An empty table yields an
      // empty list inside a Success response.
      List<Kv6PosInfoDto> posInfoList = repo.PosInfoList
        .GroupBy(x => x.VehicleNumber) // Group by VehicleNumber
        .OrderBy(x => x.Key)
        .Select(x => x.OrderByDescending(y => y.Timestamp).First())
        .ToList();

      stopwatch.Stop();
      _logger.LogDebug("LoadPosInfoList total [{posInfoListCount}] in [{elapsedTime}] ms", posInfoList.Count, stopwatch.ElapsedMilliseconds);
      return Response<IList<Kv6PosInfoDto>>.Success(posInfoList, "", nameof(LoadPosInfoList));
    } catch (Exception exc) {
      _logger.LogError(exc, "Error on LoadPosInfoList with exception [{exceptionMessage}]", exc.Message);
      // Failures from the factory or the query land here, so callers read the Error response and
      // its message rather than catching an exception.
      return Response<IList<Kv6PosInfoDto>>.Error(exc.Message, nameof(LoadPosInfoList));
    }
  }

  /// <summary>
  /// Loads the PosInfoList
  /// </summary>
  /// <returns></returns>
  public async Task<Response<IList<Kv6PosInfoDto>>> LoadPosInfoListAsync() {
    // This version writes no debug timing log; only errors are logged.
    try {
      await using var repo = DataContextFactory.Create(nameof(LoadPosInfoListAsync));

      // Same per-vehicle newest-row query as LoadPosInfoList, completed with ToListAsync before
      // the context is asynchronously disposed at the end of the try block.
      var posInfoList = await repo.PosInfoList
        .GroupBy(x => x.VehicleNumber) // Group by VehicleNumber
        .OrderBy(x => x.Key)
        .Select(x => x.OrderByDescending(y => y.Timestamp).First())
        .ToListAsync();

      return Response<IList<Kv6PosInfoDto>>.Success(posInfoList, "", nameof(LoadPosInfoListAsync));
    } catch (Exception exc) {
      _logger.LogError(exc, "Error on LoadPosInfoListAsync with exception [{exceptionMessage}]", exc.Message);
      return Response<IList<Kv6PosInfoDto>>.Error(exc.Message, nameof(LoadPosInfoListAsync));
    }
  }

  /// <summary>
  /// Gets a Kv6PosInfoDto by vehicleNo
  /// </summary>
  /// <param name="vehicleNo"></param>
  /// <returns></returns>
  public Response<Kv6PosInfoDto> GetPosInfoByVehicleNo(string vehicleNo) {
    try {
      _logger.LogDebug("GetPosInfoByVehicleNo -> [{vehicleNo}] started", vehicleNo);
      System.Diagnostics.Stopwatch stopwatch = new();
      stopwatch.Start();

      using var repo = DataContextFactory.Create(nameof(GetPosInfoByVehicleNo));

      // Sorts rows newest first and takes the first one for vehicleNo, giving the vehicle's most
      // recent position whatever its MessageType.
      Kv6PosInfoDto posInfo = repo.PosInfoList.OrderByDescending(x => x.Timestamp)
        .FirstOrDefault(x => x.VehicleNumber == vehicleNo);

      // An unknown vehicle is not treated as an error here. The caller gets Success with a new
      // default Kv6PosInfoDto and must inspect its fields to tell a miss from a hit, whereas the
      // Latest methods below report a miss as Info.
      if (posInfo == null) {
        stopwatch.Stop();
        _logger.LogDebug("GetPosInfoByVehicleNo -> [{vehicleNo}] is not found", vehicleNo);
        return Response<Kv6PosInfoDto>.Success(new Kv6PosInfoDto(), "", nameof(GetPosInfoByVehicleNo));
      }

      stopwatch.Stop();
      _logger.LogDebug("GetPosInfoByVehicleNo -> [{vehicleNo}] in [{elapsedTime}] ms", vehicleNo, stopwatch.ElapsedMilliseconds);
      return Response<Kv6PosInfoDto>.Success(posInfo, "", nameof(GetPosInfoByVehicleNo));
    } catch (Exception exc) {
      _logger.LogError(exc, "Error on GetPosInfoByVehicleNo -> [{vehicleNo}] with exception [{exceptionMessage}]", vehicleNo, exc.Message);
      return Response<Kv6PosInfoDto>.Error(exc.Message, nameof(GetPosInfoByVehicleNo));
    }
  }

  /// <summary>
  /// Gets a Kv6PosInfoDto by vehicleNo Async
  /// </summary>
  /// <param name="vehicleNo"></param>
  /// <returns></returns>
  public async Task<Response<Kv6PosInfoDto>> GetPosInfoByVehicleNoAsync(string vehicleNo) {
    try {
      _logger.LogDebug("GetPosInfoByVehicleNoAsync -> [{vehicleNo}] started", vehicleNo);
      System.Diagnostics.Stopwatch stopwatch = new();
      stopwatch.Start();

      await using var repo = DataContextFactory.Create(nameof(GetPosInfoByVehicleNoAsync));

      // Same newest-row lookup as GetPosInfoByVehicleNo, run asynchronously with
      // FirstOrDefaultAsync.
      var result = await repo.PosInfoList
        .OrderByDescending(x => x.Timestamp)
        .FirstOrDefaultAsync(x => x.VehicleNumber == vehicleNo);

      // A miss follows the same rule as the sync version: Success with an empty DTO, not Info or
      // Error.
      if (result == null) {
        stopwatch.Stop();
        _logger.LogDebug("GetPosInfoByVehicleNoAsync -> [{vehicleNo}] is not found", vehicleNo);
        return Response<Kv6PosInfoDto>.Success(new Kv6PosInfoDto(), "", nameof(GetPosInfoByVehicleNoAsync));
      } else {
        stopwatch.Stop();
        _logger.LogDebug("GetPosInfoByVehicleNoAsync -> [{vehicleNo}] in [{elapsedTime}] ms", vehicleNo, stopwatch.ElapsedMilliseconds);
        return Response<Kv6PosInfoDto>.Success(result, "", nameof(GetPosInfoByVehicleNoAsync));
      }
    } catch (Exception exc) {
      _logger.LogError(exc, "Error on GetPosInfoByVehicleNoAsync -> [{vehicleNo}] with exception [{exceptionMessage}]", vehicleNo, exc.Message);
      return Response<Kv6PosInfoDto>.Error(exc.Message, nameof(GetPosInfoByVehicleNoAsync));
    }
  }

  /// <summary>
  /// Gets a Kv6PosInfoDto by vehicleNo
  /// </summary>
  /// <param name="vehicleNo"></param>
  /// <returns></returns>
  public Response<Kv6PosInfoDto> GetLatestOnPosInfoByVehicleNo(string vehicleNo) {
    try {
      using var repo = DataContextFactory.Create(nameof(GetLatestOnPosInfoByVehicleNo));

      // Rows whose MessageType is END are skipped, so a vehicle with a non-END row at 10:00 and an
      // END row at 10:05 yields the 10:00 row.
      Kv6PosInfoDto posInfo = repo.PosInfoList.OrderByDescending(x => x.Timestamp)
        .FirstOrDefault(x => x.VehicleNumber == vehicleNo && !x.MessageType.Equals("END"));

      if (posInfo == null) {
        // A miss returns Info with an empty DTO and a message naming the vehicle, so callers can
        // tell it apart from a found record.
        return Response<Kv6PosInfoDto>.Info(new Kv6PosInfoDto(), $"Vehicle {vehicleNo} not found", nameof(GetLatestOnPosInfoByVehicleNo));
      }

      return Response<Kv6PosInfoDto>.Success(posInfo, "", nameof(GetLatestOnPosInfoByVehicleNo));
    } catch (Exception exc) {
      _logger.LogError(exc, "Error on GetPosInfoByVehicleNo -> [{vehicleNo}] with exception [{exceptionMessage}]", vehicleNo, exc.Message);
      return Response<Kv6PosInfoDto>.Error(exc.Message, nameof(GetLatestOnPosInfoByVehicleNo));
    }
  }

  /// <summary>
  /// Gets a Kv6PosInfoDto by vehicleNo Async
  /// </summary>
  /// <param name="vehicleNo"></param>
  /// <returns></returns>
  public async Task<Response<Kv6PosInfoDto>> GetLatestOnPosInfoByVehicleNoAsync(string vehicleNo) {
    try {
      await using var repo = DataContextFactory.Create(nameof(GetLatestOnPosInfoByVehicleNoAsync));

      // Same END-excluding filter as the sync version, run with FirstOrDefaultAsync.
      var posInfo = await repo.PosInfoList.OrderByDescending(x => x.Timestamp)
        .FirstOrDefaultAsync(x => x.VehicleNumber == vehicleNo && !x.MessageType.Equals("END"));

      if (posInfo == null) {
        return Response<Kv6PosInfoDto>.Info(new Kv6PosInfoDto(), $"Vehicle {vehicleNo} not found", nameof(GetLatestOnPosInfoByVehicleNoAsync));
      } else {
        return Response<Kv6PosInfoDto>.Success(posInfo, "", nameof(GetLatestOnPosInfoByVehicleNoAsync));
      }
    } catch (Exception exc) {
      _logger.LogError(exc, "Error on GetPosInfoByVehicleNo -> [{vehicleNo}] with exception [{exceptionMessage}]", vehicleNo, exc.Message);
      return Response<Kv6PosInfoDto>.Error(exc.Message, nameof(GetLatestOnPosInfoByVehicleNoAsync));
    }
  }

  /// <summary>
  /// Gets a Kv6PosInfoDto by vehicleNo
  /// </summary>
  /// <param name="vehicleNo"></param>
  /// <returns></returns>
  public Response<IList<Kv6PosInfoDto>> GetLatestOnAndOffPosInfoByVehicleNo(string vehicleNo) {
    try {
      using var repo = DataContextFactory.Create(nameof(GetLatestOnAndOffPosInfoByVehicleNo));

      // Two separate queries run on the same context: first the newest non-END row, then the
      // newest END row for the same vehicle.
      Kv6PosInfoDto posInfo = repo.PosInfoList.OrderByDescending(x => x.Timestamp)
        .FirstOrDefault(x => x.VehicleNumber == vehicleNo && !x.MessageType.Equals("END"));

      // When no non-END row exists, the END query is never run and the list comes back empty, even
      // if END rows exist for the vehicle.
      if (posInfo == null) {
        return Response<IList<Kv6PosInfoDto>>.Info(new List<Kv6PosInfoDto>(), $"Vehicle {vehicleNo} not found", nameof(GetLatestOnAndOffPosInfoByVehicleNo));
      }

      // Index 0 holds the non-END row, and the END row, if found, is appended at index 1, so the
      // list has one or two entries. Their Timestamps are not compared, so the END row may be
      // older or newer than the first entry.
      List<Kv6PosInfoDto> result = new() { posInfo };

      Kv6PosInfoDto offPosInfo = repo.PosInfoList.OrderByDescending(x => x.Timestamp)
        .FirstOrDefault(x => x.VehicleNumber == vehicleNo && x.MessageType.Equals("END"));

      if (offPosInfo != null) {
        result.Add(offPosInfo);
      }

      return Response<IList<Kv6PosInfoDto>>.Success(result, "", nameof(GetLatestOnAndOffPosInfoByVehicleNo));
    } catch (Exception exc) {
      _logger.LogError(exc, "Error on GetPosInfoByVehicleNo -> [{vehicleNo}] with exception [{exceptionMessage}]", vehicleNo, exc.Message);
      return Response<IList<Kv6PosInfoDto>>.Error(exc.Message, nameof(GetLatestOnAndOffPosInfoByVehicleNo));
    }
  }

  /// <summary>
  /// Gets a Kv6PosInfoDto by vehicleNo Async
  /// </summary>
  /// <param name="vehicleNo"></param>
  /// <returns></returns>
  public async Task<Response<IList<Kv6PosInfoDto>>> GetLatestOnAndOffPosInfoByVehicleNoAsync(string vehicleNo) {
    try {
      await using var repo = DataContextFactory.Create(nameof(GetLatestOnAndOffPosInfoByVehicleNoAsync));

      // The async variant keeps the same order: the non-END lookup first, and the END lookup only
      // after it succeeds.
      var posInfo = await repo.PosInfoList.OrderByDescending(x => x.Timestamp)
        .FirstOrDefaultAsync(x => x.VehicleNumber == vehicleNo && !x.MessageType.Equals("END"));

      if (posInfo == null) {
        return Response<IList<Kv6PosInfoDto>>.Info(new List<Kv6PosInfoDto>(), $"Vehicle {vehicleNo} not found", nameof(GetLatestOnAndOffPosInfoByVehicleNoAsync));
      } else {
        // As in the sync version, the non-END row is at index 0 and the optional END row follows
        // it.
        List<Kv6PosInfoDto> result = new() { posInfo };

        // The second query awaits on the context that is still open inside this else branch; it is
        // disposed only after the method returns.
        var offPosInfo = await repo.PosInfoList.OrderByDescending(x => x.Timestamp)
          .FirstOrDefaultAsync(x => x.VehicleNumber == vehicleNo && x.MessageType.Equals("END"));

        if (offPosInfo != null) {
          result.Add(offPosInfo);
        }

        return Response<IList<Kv6PosInfoDto>>.Success(result, "", nameof(GetLatestOnAndOffPosInfoByVehicleNoAsync));
      }
    } catch (Exception exc) {
      _logger.LogError(exc, "Error on GetPosInfoByVehicleNoAsync -> [{vehicleNo}] with exception [{exceptionMessage}]", vehicleNo, exc.Message);
      return Response<IList<Kv6PosInfoDto>>.Error(exc.Message, nameof(GetLatestOnAndOffPosInfoByVehicleNoAsync));
    }
  }
  #endregion Sync Methods
}
