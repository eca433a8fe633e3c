/*
 * Holds one public constant: the view-file extension, written without a leading dot.
 */
#pragma warning disable CS1591
namespace Scada;

public class BridavelFileExtensions
{
    public const string ViewFile = "xview";
}

#pragma warning restore CS1591
