using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents the general options.
    /// <para>Представляет основные параметры.</para>
    /// </summary>
    [Serializable]
    public class GeneralOptions
    {
        /// <summary>
        /// Gets or sets the application culture code.
        /// </summary>
        public string Culture { get; set; } = null!;

        /// <summary>
        /// Gets or sets the time zone ID.
        /// </summary>
        public string TimeZone { get; set; } = null!;

        /// <summary>
        /// Gets or sets the path to the CSS file.
        /// </summary>
        public string? CssPath { get; set; } = "";

        /// <summary>
        /// Gets or sets the root report directory.
        /// </summary>
        public string? ReportDir { get; set; } = "";

        /// <summary>
        /// Gets or sets a value indicating whether report files should be packed in the archive.
        /// </summary>
        public bool PackReports { get; set; } = true;

        /// <summary>
        /// Gets or sets the retention period of reports in days.
        /// </summary>
        public int Retention { get; set; } = 365;

        /// <summary>
        /// Gets or sets the number of the command channel.
        /// </summary>
        public int CmdCnlNum { get; set; }

        /// <summary>
        /// Gets or sets the number of the mail channel.
        /// </summary>
        public int MailCnlNum { get; set; }


        /// <summary>
        /// Loads the configuration from the XML node.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            // Every value falls back to its current one, so a missing child element keeps the
            // default or previously loaded value.
            ArgumentNullException.ThrowIfNull(xmlNode, nameof(xmlNode));

            Culture = xmlNode.GetChildAsString("Culture", Culture);
            TimeZone = xmlNode.GetChildAsString("TimeZone", TimeZone);
            // CssPath and ReportDir may be null; the stored default is an empty string.
            CssPath = xmlNode.GetChildAsString("CssPath", CssPath);
            ReportDir = xmlNode.GetChildAsString("ReportDir", ReportDir);
            PackReports = xmlNode.GetChildAsBool("PackReports", PackReports);
            // Retention counts days; the default of 365 keeps reports about one year.
            Retention = xmlNode.GetChildAsInt("Retention", Retention);
            CmdCnlNum = xmlNode.GetChildAsInt("CmdCnlNum", CmdCnlNum);
            MailCnlNum = xmlNode.GetChildAsInt("MailCnlNum", MailCnlNum);
        }

        /// <summary>
        /// Saves the configuration in the XML node.
        /// </summary>
        public void SaveToXml(XmlElement xmlElem)
        {
            ArgumentNullException.ThrowIfNull(xmlElem, nameof(xmlElem));

            xmlElem.AppendElem("Culture", Culture);
            xmlElem.AppendElem("TimeZone", TimeZone);
            xmlElem.AppendElem("CssPath", CssPath);
            xmlElem.AppendElem("ReportDir", ReportDir);
            // Values are written even when they equal the defaults, so the file lists every option
            // explicitly.
            xmlElem.AppendElem("PackReports", PackReports);
            xmlElem.AppendElem("Retention", Retention);
            xmlElem.AppendElem("CmdCnlNum", CmdCnlNum);
            xmlElem.AppendElem("MailCnlNum", MailCnlNum);
        }
    }
}
