namespace Prireto.Integration.NDOV.Domain;

/// <summary>
/// The state of one vehicle as built from its KV6 messages by Kv6PosInfoDtoExtensions.ToNdovState.
/// </summary>
public class NdovState
{
    public string VehicleNo { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public DateTime LastOnline { get; set; }
    public DateTime? LastOffline { get; set; }
}
