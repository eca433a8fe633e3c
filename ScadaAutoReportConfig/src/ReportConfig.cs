using Scada.Config;
using Scada.Report;
using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents the report configuration.
    /// <para>Представляет конфигурацию отчета.</para>
    /// </summary>
    [Serializable]
    public class ReportConfig : ITreeNode
    {
        /// <summary>
        /// Gets or sets a value indicating whether the report is available for generating.
        /// </summary>
        public bool Active { get; set; } = true;

        /// <summary>
        /// Gets or sets the name of the report type.
        /// </summary>
        public string TypeName { get; set; } = "";

        /// <summary>
        /// Gets or sets the file name prefix.
        /// </summary>
        public string Prefix { get; set; } = "";

        /// <summary>
        /// Gets or sets the report output format.
        /// </summary>
        public OutputFormat Format { get; set; }

        /// <summary>
        /// Gets or sets the code of the archive to retrieve data.
        /// </summary>
        public string ArchiveCode { get; set; } = "";

        /// <summary>
        /// Gets the custom report arguments.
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
        /// Loads the configuration from the XML element.
        /// </summary>
        public void LoadFromXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            // Report values are read from attributes of the Report element, not from child
            // elements.
            Active = xmlElem.GetAttrAsBool("active");
            TypeName = xmlElem.GetAttrAsString("type");
            Prefix = xmlElem.GetAttrAsString("prefix");
            // The format attribute is parsed as an OutputFormat name; an unknown name fails the
            // whole load.
            Format = xmlElem.GetAttrAsEnum<OutputFormat>("format");
            ArchiveCode = xmlElem.GetAttrAsString("archive");

            // Custom arguments are read from the same element that carries the attributes,
            // matching SaveToXml.
            CustomArgs.LoadFromXml(xmlElem);
        }

        /// <summary>
        /// Saves the configuration in the XML element.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            // Attribute names here must match those read in LoadFromXml, or a value is lost on the
            // next load.
            xmlElem.SetAttribute("active", Active);
            xmlElem.SetAttribute("type", TypeName);
            xmlElem.SetAttribute("prefix", Prefix);
            xmlElem.SetAttribute("format", Format);
            xmlElem.SetAttribute("archive", ArchiveCode);

            // Arguments are written into the report element itself, beside the attributes.
            CustomArgs.SaveToXml(xmlElem);
        }
    }
}
