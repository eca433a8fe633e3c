namespace Scada.Web.Dto.Command;

/// <summary>
/// Represents a request to send commands.
/// </summary>
public class CommandRequestDto
{
    /// <summary>
    /// Gets or sets the request ID, returned with the results.
    /// </summary>
    public string RequestId { get; set; } = "";

    /// <summary>
    /// Gets or sets the commands to send.
    /// </summary>
    public List<CommandDto> Commands { get; set; } = [];
}

/// <summary>
/// Represents a command: the channel number and the value to send.
/// </summary>
public class CommandDto
{
    public int CnlNum { get; set; }

    public double Value { get; set; }
}
