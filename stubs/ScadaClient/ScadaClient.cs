// Stand-in for the client of the SCADA Server used by the Auto Report. It does not connect to a
// server: the status, file information and tables are read from the folder DataDir, the commands
// come from the in-memory queue Commands and the sent commands are recorded in SentCommands.
using System.Collections.Concurrent;
using Scada.Data.Models;
using Scada.Data.Tables;
using Scada.Protocol;

namespace Scada.Client;

/// <summary>
/// The client of the SCADA Server (stand-in over a folder and in-memory commands).
/// </summary>
public class ScadaClient(ConnectionOptions connectionOptions)
{
    /// <summary>
    /// Gets the connection options.
    /// </summary>
    public ConnectionOptions ConnectionOptions { get; } = connectionOptions ??
        throw new ArgumentNullException(nameof(connectionOptions));

    /// <summary>
    /// Gets or sets the client mode.
    /// </summary>
    public ClientMode ClientMode { get; set; }

    /// <summary>
    /// Gets the ID of the user under which the client sends commands.
    /// </summary>
    public int UserID { get; set; }

    /// <summary>
    /// Gets or sets the folder that holds the files of the configuration database; the Server is
    /// ready when the folder exists.
    /// </summary>
    public string DataDir { get; set; } = Path.Combine(AppContext.BaseDirectory, "ServerData");

    /// <summary>
    /// Gets the commands waiting to be received.
    /// </summary>
    public ConcurrentQueue<TeleCommand> Commands { get; } = new();

    /// <summary>
    /// Gets the commands sent.
    /// </summary>
    public ConcurrentQueue<TeleCommand> SentCommands { get; } = new();

    /// <summary>
    /// Gets the Server status.
    /// </summary>
    public void GetStatus(out bool serverIsReady, out bool lineIsActive)
    {
        serverIsReady = lineIsActive = Directory.Exists(DataDir);
    }

    /// <summary>
    /// Gets information about the file in the data folder.
    /// </summary>
    public ShortFileInfo GetFileInfo(RelativePath path)
    {
        FileInfo fileInfo = new(Path.Combine(DataDir, path.Path));
        return new ShortFileInfo
        {
            Exists = fileInfo.Exists,
            LastWriteTime = fileInfo.Exists ? fileInfo.LastWriteTimeUtc : DateTime.MinValue,
            Length = fileInfo.Exists ? fileInfo.Length : 0
        };
    }

    /// <summary>
    /// Loads the table from its file, named like "cnl.dat", in the data folder.
    /// </summary>
    public void DownloadBaseTable(IBaseTable table)
    {
        table.LoadFromBytes(File.ReadAllBytes(Path.Combine(DataDir, table.Name.ToLowerInvariant() + ".dat")));
    }

    /// <summary>
    /// Takes the next command from the queue, or returns null if there is none.
    /// </summary>
    public TeleCommand? GetCommand()
    {
        return Commands.TryDequeue(out TeleCommand? command) ? command : null;
    }

    /// <summary>
    /// Sends the command, recording it.
    /// </summary>
    public CommandResult SendCommand(TeleCommand command, WriteCommandFlags flags)
    {
        SentCommands.Enqueue(command);
        return new CommandResult { IsSuccessful = true, ErrorMessage = "" };
    }
}
