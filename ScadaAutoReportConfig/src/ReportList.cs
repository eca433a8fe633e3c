using System.Collections;
using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents a list of report configurations.
    /// <para>Представляет список конфигураций отчетов.</para>
    /// </summary>
    [Serializable]
    public class ReportList : List<ReportConfig>, ITreeNode
    {
        /// <summary>
        /// Gets or sets the object that is parent to this object.
        /// </summary>
        [field: NonSerialized]
        public ITreeNode? Parent { get; set; }

        /// <summary>
        /// Gets the child objects of the node.
        /// </summary>
        IList? ITreeNode.Children => this;


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // Only child elements named Report are taken; an empty node leaves the list as it was,
            // since items are appended.
            foreach (XmlElement reportElem in xmlNode.SelectNodes("Report")!)
            {
                // Parent is set before loading so each report points back to this list.
                ReportConfig reportConfig = new() { Parent = this };
                reportConfig.LoadFromXml(reportElem);
                Add(reportConfig);
            }
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            foreach (ReportConfig reportConfig in this)
            {
                // Each report gets its own Report element, preserving list order in the file.
                reportConfig.SaveToXml(xmlElem.AppendElem("Report"));
            }
        }
    }
}
