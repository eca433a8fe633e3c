using Scada.Client;
using sinsegye.acpsharp;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// Connects a client to the controller with the line's connection options.
    /// </summary>
    public class AcpClientHelper
    {
        public AcpClientHelper(ConnectionOptions connectionOptions)
        {
            AcpClient client = new();

            if (client.Connect(connectionOptions.Host, connectionOptions.Port, out _))
                Client = client;
        }

        /// <summary>
        /// Gets the connected client, or null if the controller can't be reached.
        /// </summary>
        public AcpClient? Client { get; }
    }
}
