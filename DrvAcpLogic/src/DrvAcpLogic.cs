using Scada.Comm.Drivers.DrvAcp.Common;

namespace Scada.Comm.Drivers.DrvAcp.Logic
{
    /// <summary>
    /// Represents the driver logic.
    /// <para>Представляет логику драйвера.</para>
    /// </summary>
    public class DrvAcpLogic : DriverLogic
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DrvAcpLogic(ICommContext commContext)
            : base(commContext)
        {
        }
        /// <summary>
        /// Gets the driver code.
        /// </summary>
        public override string Code
        {
            get
            {
                // Driver code; the framework identifies the driver by this value.
                return "DrvAcp";
            }
        }

        /// <summary>
        /// Creates a device logic instance.
        /// </summary>
        public override Devices.DeviceLogic CreateDevice(ILineContext lineContext,
            Config.DeviceConfig deviceConfig)
        {
            // A new device logic is created per device, each loading its own line and device
            // config.
            return new DevAcpLogic(CommContext, lineContext, deviceConfig);
        }
    }
}
