using Scada.Config;
using System.Collections;
using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents the task configuration.
    /// <para>Представляет конфигурацию задачи.</para>
    /// </summary>
    [Serializable]
    public class TaskConfig : ITreeNode
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public TaskConfig()
        {
            TaskOptions = new();
            ScheduleOptions = new();
            MailOptions = new();
            // The report list is linked to this task at construction, so the link exists before
            // any reports are loaded.
            Reports = new() { Parent = this };

            // Parent stays null until a TaskList assigns it.
            Parent = null;
        }


        /// <summary>
        /// Gets the task options.
        /// </summary>
        public TaskOptions TaskOptions { get; }

        /// <summary>
        /// Gets the schedule options.
        /// </summary>
        public ScheduleOptions ScheduleOptions { get; }

        /// <summary>
        /// Gets the message options.
        /// </summary>
        public MailOptions MailOptions { get; }

        /// <summary>
        /// Gets the report list.
        /// </summary>
        public ReportList Reports { get; }

        /// <summary>
        /// Gets or sets the object that is parent to this object.
        /// </summary>
        [field: NonSerialized]
        public ITreeNode? Parent { get; set; }

        /// <summary>
        /// Gets the child objects of the node.
        /// </summary>
        public IList Children => Reports;


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // Each sub-section is optional; a missing element keeps the defaults from the
            // constructor.
            XmlNode? taskOptionsNode = xmlNode.SelectSingleNode("TaskOptions");
            if (taskOptionsNode != null)
                TaskOptions.LoadFromXml(taskOptionsNode);

            XmlNode? scheduleOptionsNode = xmlNode.SelectSingleNode("ScheduleOptions");
            if (scheduleOptionsNode != null)
                ScheduleOptions.LoadFromXml(scheduleOptionsNode);

            XmlNode? mailOptionsNode = xmlNode.SelectSingleNode("MailOptions");
            if (mailOptionsNode != null)
                MailOptions.LoadFromXml(mailOptionsNode);

            XmlNode? reportsNode = xmlNode.SelectSingleNode("Reports");
            // Reports are appended, so loading into a task that already has reports adds to them.
            if (reportsNode != null)
                Reports.LoadFromXml(reportsNode);
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            // All four sections are always written, so the file mirrors the structure LoadFromXml
            // expects.
            TaskOptions.SaveToXml(xmlElem.AppendElem("TaskOptions"));
            ScheduleOptions.SaveToXml(xmlElem.AppendElem("ScheduleOptions"));
            MailOptions.SaveToXml(xmlElem.AppendElem("MailOptions"));
            Reports.SaveToXml(xmlElem.AppendElem("Reports"));
        }
    }
}
