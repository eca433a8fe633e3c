using Scada.Storages;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// Represents the driver configuration of a device, a JSON file in the storage.
    /// </summary>
    public class AcpDeviceConfig
    {
        /// <summary>
        /// Gets or sets the variables read into tags.
        /// </summary>
        public List<ReadConfig> ReadConfigs { get; set; } = [];

        /// <summary>
        /// Gets or sets the commands that write variables.
        /// </summary>
        public List<WriteConfig> WriteConfig { get; set; } = [];

        /// <summary>
        /// Gets the configuration file name of the device.
        /// </summary>
        public static string GetFileName(int deviceNum) => $"DrvAcp_{deviceNum:D3}.json";

        /// <summary>
        /// Loads the configuration from the storage.
        /// </summary>
        public bool Load(IStorage storage, string fileName, out string errMsg)
        {
            if (LoadFile(storage, fileName, out AcpDeviceConfig? config, out errMsg))
            {
                ReadConfigs = config.ReadConfigs;
                WriteConfig = config.WriteConfig;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a JSON configuration file of the Config category.
        /// </summary>
        internal static bool LoadFile<T>(IStorage storage, string fileName,
            [NotNullWhen(true)] out T? config, out string errMsg) where T : class
        {
            try
            {
                if (!storage.GetFileInfo(DataCategory.Config, fileName).Exists)
                    throw new FileNotFoundException("File not found: " + fileName);

                using TextReader reader = storage.OpenText(DataCategory.Config, fileName);
                config = JsonSerializer.Deserialize<T>(reader.ReadToEnd()) ??
                    throw new InvalidDataException("The file is empty.");
                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                config = null;
                errMsg = ScadaUtils.BuildErrorMessage(ex, "Error loading the configuration {0}", fileName);
                return false;
            }
        }
    }
}
