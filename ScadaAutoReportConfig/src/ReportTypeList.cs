using System.Collections;
using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents a list of report type configurations.
    /// <para>Представляет список конфигураций типов отчетов.</para>
    /// </summary>
    [Serializable]
    public class ReportTypeList : List<ReportTypeConfig>, ITreeNode
    {
        /// <summary>
        /// Gets or sets the object that is parent to this object.
        /// </summary>
        ITreeNode? ITreeNode.Parent
        {
            // The list is a tree root; it reports no parent and setting one is rejected.
            get => null;
            set => throw new InvalidOperationException();
        }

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

            foreach (XmlElement reportTypeElem in xmlNode.SelectNodes("ReportType")!)
            {
                // Each type is linked to this list so hierarchy walks can reach the root.
                ReportTypeConfig reportTypeConfig = new() { Parent = this };
                reportTypeConfig.LoadFromXml(reportTypeElem);
                Add(reportTypeConfig);
            }
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            foreach (ReportTypeConfig reportTypeConfig in this)
            {
                // One ReportType element per item, in list order.
                reportTypeConfig.SaveToXml(xmlElem.AppendElem("ReportType"));
            }
        }
    }
}
