using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Determines schedule modes.
    /// <para>Определяет режимы расписаний.</para>
    /// </summary>
    public enum ScheduleMode
    {
        /// <summary>
        /// Every day.
        /// </summary>
        EveryDay,

        /// <summary>
        /// Days of week.
        /// </summary>
        DaysOfWeek,

        /// <summary>
        /// Days of month.
        /// </summary>
        DaysOfMonth
    }


    /// <summary>
    /// Represents schedule options.
    /// <para>Представляет параметры расписания.</para>
    /// </summary>
    [Serializable]
    public class ScheduleOptions
    {
        /// <summary>
        /// Gets the days of the week in a weekly schedule.
        /// </summary>
        public bool[] DaysOfWeek { get; } = new bool[7];

        /// <summary>
        /// Gets the days of the month in a monthly schedule.
        /// </summary>
        public HashSet<int> DaysOfMonth { get; } = [];

        /// <summary>
        /// Gets or sets the time of the day to start the report execution.
        /// </summary>
        public TimeSpan Time { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Gets or sets the schedule mode.
        /// </summary>
        public ScheduleMode Mode { get; set; }


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            // A missing Mode keeps the current value, by default EveryDay.
            Mode = xmlNode.GetChildAsEnum("Mode", Mode);

            // Days of week are DayOfWeek names separated by commas, for example "Monday,Friday";
            // each marks its slot in the array, Sunday being index 0.
            string strDaysOfWeek = xmlNode.GetChildAsString("DaysOfWeek");
            string[] daysOfWeek = strDaysOfWeek.Split(',', StringSplitOptions.RemoveEmptyEntries);
            // An unknown day name throws and fails the whole configuration load; repeated names
            // are harmless.
            foreach (var day in daysOfWeek.Select(Enum.Parse<DayOfWeek>))
                DaysOfWeek[(int)day] = true;

            string strDaysOfMonth = xmlNode.GetChildAsString("DaysOfMonth");
            // Days of month are parsed as a range string and merged into the set, so duplicates
            // collapse.
            DaysOfMonth.UnionWith(ScadaUtils.ParseRange(strDaysOfMonth, true, true));

            Time = xmlNode.GetChildAsTimeSpan("Time", Time);
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            xmlElem.AppendElem("Mode", Mode);
            // Days are written in enum order, Sunday first, whatever order they were loaded in.
            xmlElem.AppendElem("DaysOfWeek", string.Join(",", 
                Enum.GetValues<DayOfWeek>().Where(d => DaysOfWeek[(int)d])));
            // The set is saved as a range string, which LoadFromXml parses back.
            xmlElem.AppendElem("DaysOfMonth", ScadaUtils.ToRangeString(DaysOfMonth));
            xmlElem.AppendElem("Time", Time);
        }
    }
}
