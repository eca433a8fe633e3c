// Stand-in for the Communicator's driver SDK: the contexts that the Communicator hands to drivers.
using Scada.Log;
using Scada.Storages;

namespace Scada.Comm
{
    /// <summary>
    /// Defines the Communicator's context that drivers use.
    /// </summary>
    public interface ICommContext
    {
        /// <summary>
        /// Gets the storage of the configuration files.
        /// </summary>
        IStorage Storage { get; }
    }

    /// <summary>
    /// Defines the context of a communication line.
    /// </summary>
    public interface ILineContext
    {
        /// <summary>
        /// Gets the communication line number.
        /// </summary>
        int CommLineNum { get; }

        /// <summary>
        /// Gets the line log.
        /// </summary>
        ILog Log { get; }
    }
}

namespace Scada.Comm.Config
{
    /// <summary>
    /// Represents the configuration of a device on a line.
    /// </summary>
    public class DeviceConfig
    {
        public int DeviceNum { get; set; }
    }
}

namespace Scada.Comm.Lang
{
    /// <summary>
    /// The phrases used by the Communicator and its drivers.
    /// </summary>
    public static class CommPhrases
    {
        public static string InvalidCommand { get; } = "Error: invalid command";
    }
}
