/*
 * Empty subclass whose type marks a TimetableFrame during XML deserialization.
 */
namespace Prireto.Integration.NDOV.Model.Xml;

public class NetexTimetableFrame : NetexFrame;
