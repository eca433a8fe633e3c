using Scada.Client;
using Scada.Storages;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// Represents the driver configuration of a communication line, a JSON file in the storage.
    /// </summary>
    public class AcpLineConfig
    {
        /// <summary>
        /// Gets or sets the options of the connection to the controller.
        /// </summary>
        public ConnectionOptions ConnectionOptions { get; set; } = new();

        /// <summary>
        /// Gets the configuration file name of the line.
        /// </summary>
        public static string GetFileName(int commLineNum) => $"DrvAcp_Line{commLineNum:D3}.json";

        /// <summary>
        /// Loads the configuration from the storage.
        /// </summary>
        public bool Load(IStorage storage, string fileName, out string errMsg)
        {
            if (AcpDeviceConfig.LoadFile(storage, fileName, out AcpLineConfig? config, out errMsg))
            {
                ConnectionOptions = config.ConnectionOptions;
                return true;
            }

            return false;
        }
    }
}
