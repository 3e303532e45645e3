/*
 * Empty subclass whose type marks a ServiceFrame during XML deserialization.
 */
namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexServiceFrame : NetexFrame;
