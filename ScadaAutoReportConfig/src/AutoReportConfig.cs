using Scada.Client;
using System.Xml;

namespace Scada.AutoReport.Config
{
    /// <summary>
    /// Represents the Auto Report configuration.
    /// <para>Представляет конфигурацию Автоотчета.</para>
    /// </summary>
    [Serializable]
    public class AutoReportConfig
    {
        /// <summary>
        /// The name of the default configuration file.
        /// </summary>
        public const string DefaultFileName = "ScadaAutoReportConfig.xml";


        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public AutoReportConfig()
        {
            SetToDefault();
        }


        /// <summary>
        /// Gets the general options.
        /// </summary>
        public GeneralOptions GeneralOptions { get; private set; } = null!;

        /// <summary>
        /// Gets the connection options to the SCADA-Server.
        /// </summary>
        public ConnectionOptions ConnectionOptions { get; private set; } = null!;

        /// <summary>
        /// Gets the connection options to the database.
        /// </summary>
        public Scada.Dbms.DbConnectionOptions DbConnectionOptions { get; private set; } = null!;

        /// <summary>
        /// Gets the report types.
        /// </summary>
        public ReportTypeList ReportTypes { get; private set; } = null!;

        /// <summary>
        /// Gets the tasks.
        /// </summary>
        public TaskList Tasks { get; private set; } = null!;


        /// <summary>
        /// Sets the default values.
        /// </summary>
        private void SetToDefault()
        {
            GeneralOptions = new GeneralOptions();
            ConnectionOptions = new ConnectionOptions();
            DbConnectionOptions = new Scada.Dbms.DbConnectionOptions();
            ReportTypes = [];
            Tasks = [];
        }


        /// <summary>
        /// Loads the configuration from the specified file.
        /// </summary>
        public bool Load(string fileName, out string errMsg)
        {
            try
            {
                // Resets every section first, so a section missing from the file keeps its
                // defaults instead of values from an earlier load, and collections do not
                // accumulate items across repeated loads.
                SetToDefault();

                // load from file
                XmlDocument xmlDoc = new();
                // A missing file or malformed XML throws here and is reported through errMsg;
                // sections already reset stay at their defaults.
                xmlDoc.Load(fileName);
                XmlElement rootElem = xmlDoc.DocumentElement;

                // Each section is optional; when its element is absent, the object created by
                // SetToDefault is kept unchanged.
                XmlNode? generalOptionsNode = rootElem.SelectSingleNode("GeneralOptions");
                if (generalOptionsNode != null)
                    GeneralOptions.LoadFromXml(generalOptionsNode);

                XmlNode? connOptionsNode = rootElem.SelectSingleNode("ConnectionOptions");
                if (connOptionsNode != null)
                    ConnectionOptions.LoadFromXml(connOptionsNode);

                XmlNode? dbConnOptionsNode = rootElem.SelectSingleNode("DbConnectionOptions");
                if (dbConnOptionsNode != null)
                    DbConnectionOptions.LoadFromXml(dbConnOptionsNode);

                // ReportTypes and Tasks append to their lists, so they rely on the reset above to
                // start empty.
                XmlNode? reportTypesNode = rootElem.SelectSingleNode("ReportTypes");
                if (reportTypesNode != null)
                    ReportTypes.LoadFromXml(reportTypesNode);

                XmlNode? tasksNode = rootElem.SelectSingleNode("Tasks");
                if (tasksNode != null)
                    Tasks.LoadFromXml(tasksNode);

                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by a section loader, yields false with a
                // combined message rather than propagating.
                errMsg = ScadaUtils.BuildErrorMessage(ex, Lang.CommonPhrases.LoadConfigError);
                return false;
            }
        }

        /// <summary>
        /// Saves the configuration to the specified file.
        /// </summary>
        public bool Save(string fileName, out string errMsg)
        {
            try
            {
                // save to file
                XmlDocument xmlDoc = new();
                // The declaration must be appended before the root element so it stays the first
                // node of the document.
                XmlDeclaration xmlDecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.AppendChild(xmlDecl);

                XmlElement rootElem = xmlDoc.CreateElement("ScadaAutoReportConfig");
                xmlDoc.AppendChild(rootElem);

                // Sections are always written, even when empty, so a saved file has the same
                // layout that Load reads back.
                GeneralOptions.SaveToXml(ScadaUtils.AppendElem(rootElem, "GeneralOptions"));
                ConnectionOptions.SaveToXml(ScadaUtils.AppendElem(rootElem, "ConnectionOptions"));
                DbConnectionOptions.SaveToXml(ScadaUtils.AppendElem(rootElem, "DbConnectionOptions"));
                ReportTypes.SaveToXml(ScadaUtils.AppendElem(rootElem, "ReportTypes"));
                Tasks.SaveToXml(ScadaUtils.AppendElem(rootElem, "Tasks"));

                // The file is written only after the whole tree is built, so an exception while
                // building leaves the existing file untouched.
                xmlDoc.Save(fileName);

                errMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ScadaUtils.BuildErrorMessage(ex, Lang.CommonPhrases.SaveConfigError);
                return false;
            }
        }

        /// <summary>
        /// Creates a deep copy.
        /// </summary>
        public AutoReportConfig Clone()
        {
            // Parent links are marked NonSerialized, so after a deep copy they come back null and
            // must be rebuilt.
            AutoReportConfig clone = ScadaUtils.DeepClone(this);

            // restore hierarchy
            ScadaUtils.RestoreHierarchy(clone.ReportTypes);
            // Rebuilding the task hierarchy restores the links from each task to its report list
            // and reports.
            ScadaUtils.RestoreHierarchy(clone.Tasks);

            return clone;
        }
    }
}
