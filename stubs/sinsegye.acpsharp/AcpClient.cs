// Stand-in for the client of the PLC vendor's library sinsegye.acpsharp: instead of a controller
// on the network, it reaches an in-memory controller of this process, kept per host and port.
using System.Collections.Concurrent;
using System.Net;
using sinsegye.acpsharp.plcopen;

namespace sinsegye.acpsharp
{
    /// <summary>
    /// Represents a client that reads and writes controller variables by name.
    /// </summary>
    public class AcpClient
    {
        /// <summary>
        /// The variable values of the in-memory controllers by their address.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> Controllers = new();

        private ConcurrentDictionary<string, object>? variables;

        /// <summary>
        /// Connects to the controller; only this machine's controllers can be reached.
        /// </summary>
        public bool Connect(string host, int port, out string? error)
        {
            bool local = host == "localhost" ||
                IPAddress.TryParse(host, out IPAddress? address) && IPAddress.IsLoopback(address);

            if (!local || port <= 0)
            {
                error = $"Controller {host}:{port} is unreachable";
                return false;
            }

            variables = Controllers.GetOrAdd(host + ":" + port, _ => new ConcurrentDictionary<string, object>());
            error = null;
            return true;
        }

        /// <summary>
        /// Reads the variable into the given controller value.
        /// </summary>
        public bool ReadVar(string name, IPlcOpenType value, out string? error)
        {
            error = variables == null ? "Not connected" :
                !variables.TryGetValue(name, out object? stored) ? $"Variable {name} not found" :
                Try(() => value.WriteValue(stored));
            return error == null;
        }

        /// <summary>
        /// Writes the controller value to the variable, so it reads back.
        /// </summary>
        public bool WriteVar(string name, IPlcOpenType value, out string? error)
        {
            error = variables == null ? "Not connected" : Try(() => variables[name] = value.GetValue());
            return error == null;
        }

        private static string? Try(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
