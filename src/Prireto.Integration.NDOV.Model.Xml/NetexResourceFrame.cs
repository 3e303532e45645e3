/*
 * Empty subclass whose type marks a ResourceFrame during XML deserialization.
 */
namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexResourceFrame : NetexFrame;
