using Scada.Report;
using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Determines start dates.
    /// <para>Определяет начальные даты.</para>
    /// </summary>
    public enum StartDate
    {
        /// <summary>
        /// Today.
        /// </summary>
        Today,

        /// <summary>
        /// Yesterday.
        /// </summary>
        Yesterday,

        /// <summary>
        /// Past week.
        /// </summary>
        PastWeek,

        /// <summary>
        /// Last week.
        /// </summary>
        LastWeek,

        /// <summary>
        /// Past month.
        /// </summary>
        PastMonth,

        /// <summary>
        /// Last month.
        /// </summary>
        LastMonth
    }


    /// <summary>
    /// Represents task options.
    /// <para>Представляет параметры задачи.</para>
    /// </summary>
    [Serializable]
    public class TaskOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether the task is active.
        /// </summary>
        public bool Active { get; set; } = true;

        /// <summary>
        /// Gets or sets the task ID.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the task name.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        public StartDate StartDate { get; set; }

        /// <summary>
        /// Gets or sets the time period.
        /// </summary>
        public int Period { get; set; } = 1;

        /// <summary>
        /// Gets or sets the time period unit.
        /// </summary>
        public PeriodUnit PeriodUnit { get; set; }


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // Active and ID have no fallback, so a missing child resets them instead of keeping
            // the defaults.
            Active = xmlNode.GetChildAsBool("Active");
            ID = xmlNode.GetChildAsInt("ID");
            Name = xmlNode.GetChildAsString("Name");
            // StartDate, Period and PeriodUnit keep their current values when missing; Period
            // defaults to 1.
            StartDate = xmlNode.GetChildAsEnum("StartDate", StartDate);
            Period = xmlNode.GetChildAsInt("Period", Period);
            PeriodUnit = xmlNode.GetChildAsEnum("PeriodUnit", PeriodUnit);
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            // Every option is written even at its default, so a reload restores the same values.
            xmlElem.AppendElem("Active", Active);
            xmlElem.AppendElem("ID", ID);
            xmlElem.AppendElem("Name", Name);
            xmlElem.AppendElem("StartDate", StartDate);
            xmlElem.AppendElem("Period", Period);
            xmlElem.AppendElem("PeriodUnit", PeriodUnit);
        }
    }
}
