namespace Prireto.Integration.NDOV.Model.Xml;

/// <summary>
/// Colours of a line as hexadecimal RGB without '#'.
/// </summary>
public class NetexPresentation
{
    public string? Colour { get; set; }
    public string? TextColour { get; set; }
}
