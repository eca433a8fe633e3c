// Part of the stand-in for the SCADA Server client library (see ScadaClient.cs).
namespace Scada.Client;

/// <summary>
/// Specifies the modes of the client: Full also receives commands.
/// </summary>
public enum ClientMode
{
    Half,
    Full
}
