namespace Scada.Data.Models;

/// <summary>
/// Represents the result of sending a command.
/// </summary>
public class CommandResult
{
    public bool IsSuccessful { get; set; }

    public bool TransmitToClients { get; set; }

    public string ErrorMessage { get; set; }
}
