/*
 * Declares reads of stored KV6 position records, each in a blocking form and an Async twin with
 * the same Response result: all records, one vehicle's record, its latest on record, and its
 * latest on and off records as a list.
 */
using Prireto.Common.Core;
using Prireto.Integration.NDOV.DataAccess.Domain;

namespace Prireto.Integration.NDOV.DataAccess.Interfaces;

public interface INdovDataStateServices
{
    Response<IList<Kv6PosInfoDto>> LoadPosInfoList();
    Task<Response<IList<Kv6PosInfoDto>>> LoadPosInfoListAsync();
    Response<Kv6PosInfoDto> GetPosInfoByVehicleNo(string vehicleNo);
    Task<Response<Kv6PosInfoDto>> GetPosInfoByVehicleNoAsync(string vehicleNo);
    Response<Kv6PosInfoDto> GetLatestOnPosInfoByVehicleNo(string vehicleNo);
    Task<Response<Kv6PosInfoDto>> GetLatestOnPosInfoByVehicleNoAsync(string vehicleNo);
    Response<IList<Kv6PosInfoDto>> GetLatestOnAndOffPosInfoByVehicleNo(string vehicleNo);
    Task<Response<IList<Kv6PosInfoDto>>> GetLatestOnAndOffPosInfoByVehicleNoAsync(string vehicleNo);
}
