using Prireto.Integration.NDOV.DataAccess.Domain;

namespace Prireto.Integration.NDOV.Interfaces;

/// <summary>
/// Handed in by the caller: gives the settings the read and management services work with.
/// </summary>
public interface INdovServicesSettingsProvider
{
    NdovServicesSettings Get();
}
