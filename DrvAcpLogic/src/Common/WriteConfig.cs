namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// Represents the configuration of a command that writes a controller variable.
    /// </summary>
    public class WriteConfig
    {
        public int Id { get; set; }

        public string DisplayName { get; set; } = "";

        /// <summary>
        /// Gets or sets the command number.
        /// </summary>
        public int CmdNum { get; set; }

        /// <summary>
        /// Gets or sets the command code.
        /// </summary>
        public string CmdCode { get; set; } = "";

        /// <summary>
        /// Gets or sets the controller variable name.
        /// </summary>
        public string VarName { get; set; } = "";

        /// <summary>
        /// Gets or sets the data type, a key of <see cref="KnownTypes.Types"/>.
        /// </summary>
        public string DataType { get; set; } = "";

        public bool IsArray { get; set; }

        /// <summary>
        /// Gets or sets the array length.
        /// </summary>
        public int DataLen { get; set; }
    }
}
