namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// The data types that the driver supports.
    /// </summary>
    public static class KnownTypes
    {
        private const string Ns = "sinsegye.acpsharp.plcopen.";

        /// <summary>
        /// The controller type's full name and the .NET type by data type name. Each array data
        /// type has its own controller array type and a .NET array type; each .NET element type
        /// has one scalar entry.
        /// </summary>
        public static readonly Dictionary<string, (string, Type)> Types = new()
        {
            { "BOOL", (Ns + "BOOL", typeof(bool)) },
            { "INT", (Ns + "INT", typeof(short)) },
            { "DINT", (Ns + "DINT", typeof(int)) },
            { "REAL", (Ns + "REAL", typeof(float)) },
            { "LREAL", (Ns + "LREAL", typeof(double)) },
            { "BOOL[]", (Ns + "BOOL_ARRAY", typeof(bool[])) },
            { "INT[]", (Ns + "INT_ARRAY", typeof(short[])) },
            { "DINT[]", (Ns + "DINT_ARRAY", typeof(int[])) },
            { "REAL[]", (Ns + "REAL_ARRAY", typeof(float[])) },
            { "LREAL[]", (Ns + "LREAL_ARRAY", typeof(double[])) }
        };
    }
}
