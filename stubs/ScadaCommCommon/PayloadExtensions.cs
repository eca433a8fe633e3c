// Stand-in for the Communicator's driver SDK: the conversion of a command payload.
using Scada.Data.Models;
using System.Globalization;
using System.Text.Json;

namespace Scada.Comm.Extensions
{
    /// <summary>
    /// Provides extensions of the command payload.
    /// </summary>
    public static class PayloadExtensions
    {
        /// <summary>
        /// Converts the payload value to the requested type; any value asked for as a string
        /// other than a string is given as JSON.
        /// </summary>
        public static object? ConvertToItem(this Payload payload, Type type)
        {
            object? value = payload.AsDynamic();

            if (value == null || type.IsInstanceOfType(value))
                return value;
            else if (type == typeof(string))
                return JsonSerializer.Serialize(value);
            else
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
