using System.Collections;
using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents a list of task configurations.
    /// <para>Представляет список конфигураций задач.</para>
    /// </summary>
    [Serializable]
    public class TaskList : List<TaskConfig>, ITreeNode
    {
        /// <summary>
        /// Gets or sets the object that is parent to this object.
        /// </summary>
        ITreeNode? ITreeNode.Parent
        {
            // The task list is a tree root; it reports no parent and rejects setting one.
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

            // Only Task child elements are read; each is appended after the existing tasks.
            foreach (XmlElement taskElem in xmlNode.SelectNodes("Task")!)
            {
                // Parent is assigned before loading so the new task is linked to this list.
                TaskConfig taskConfig = new() { Parent = this };
                taskConfig.LoadFromXml(taskElem);
                Add(taskConfig);
            }
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            foreach (TaskConfig taskConfig in this)
            {
                // One Task element per task, in list order.
                taskConfig.SaveToXml(xmlElem.AppendElem("Task"));
            }
        }
    }
}
