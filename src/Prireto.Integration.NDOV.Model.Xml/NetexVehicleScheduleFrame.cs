/*
 * Empty subclass whose type marks a VehicleScheduleFrame during XML deserialization.
 */
namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexVehicleScheduleFrame : NetexFrame;
