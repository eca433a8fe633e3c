using Scada.Config;
using Scada.Report;
using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents the report type configuration.
    /// <para>Представляет конфигурацию типа отчета.</para>
    /// </summary>
    [Serializable]
    public class ReportTypeConfig : ITreeNode
    {
        /// <summary>
        /// Gets or sets the report type name.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Gets or sets the report type display name.
        /// </summary>
        public string DisplayName { get; set; } = "";

        /// <summary>
        /// Gets or sets the path to the report builder assembly file.
        /// <para>Возможно указать несколько имен файлов через символ ';'.</para>
        /// </summary>
        public string Assembly { get; set; } = "";

        /// <summary>
        /// Gets or sets the report builder class name.
        /// </summary>
        public string BuilderClass { get; set; } = "";

        /// <summary>
        /// Gets the supported output formats.
        /// </summary>
        public List<OutputFormat> SupportedFormats { get; } = [];

        /// <summary>
        /// Gets the report type text arguments.
        /// </summary>
        public OptionList CustomArgs { get; } = [];


        /// <summary>
        /// Gets or sets the object that is parent to this object.
        /// </summary>
        [field: NonSerialized]
        public ITreeNode? Parent { get; set; }

        /// <summary>
        /// Gets the child objects of the node.
        /// </summary>
        public System.Collections.IList? Children => null;


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            Name = xmlNode.GetChildAsString("Name");
            DisplayName = xmlNode.GetChildAsString("DisplayName");
            Assembly = xmlNode.GetChildAsString("Assembly");
            BuilderClass = xmlNode.GetChildAsString("BuilderClass");

            // Formats are stored as one comma-separated list; empty entries are skipped, so an
            // empty string gives no formats.
            string strFormats = xmlNode.GetChildAsString("SupportedFormats");
            string[] formats = strFormats.Split(',', StringSplitOptions.RemoveEmptyEntries);
            // Each entry must be an exact OutputFormat name; an unknown or space-padded name
            // throws and fails the load.
            SupportedFormats.AddRange(formats.Select(Enum.Parse<OutputFormat>));

            XmlNode? customArgsNode = xmlNode.SelectSingleNode("CustomArgs");
            // CustomArgs is optional here, unlike in ReportConfig, and is read from its own child
            // element.
            if (customArgsNode != null)
                CustomArgs.LoadFromXml(customArgsNode);
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            xmlElem.AppendElem("Name", Name);
            xmlElem.AppendElem("DisplayName", DisplayName);
            xmlElem.AppendElem("Assembly", Assembly);
            xmlElem.AppendElem("BuilderClass", BuilderClass);
            // Joined without spaces so the split in LoadFromXml reads the names back unchanged.
            xmlElem.AppendElem("SupportedFormats", string.Join(',', SupportedFormats));

            // CustomArgs is always written, even when empty, so the element exists on every
            // reload.
            CustomArgs.SaveToXml(xmlElem.AppendElem("CustomArgs"));
        }
    }
}
