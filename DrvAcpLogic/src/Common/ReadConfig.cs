namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// Represents the configuration of a controller variable that is read into a device tag.
    /// </summary>
    public class ReadConfig
    {
        public int Id { get; set; }

        public string DisplayName { get; set; } = "";

        /// <summary>
        /// Gets or sets the code of the tag that receives the value; commands with this code
        /// write the variable.
        /// </summary>
        public string TagCode { get; set; } = "";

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
