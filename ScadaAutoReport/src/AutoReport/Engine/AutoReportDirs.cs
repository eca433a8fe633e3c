namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// Auto report directories.
    /// <para>Каталоги авторепортов.</para>
    /// </summary>
    public class AutoReportDirs : AppDirs
    {
        /// <summary>
        /// Gets the library directory.
        /// </summary>
        public string LibDir { get; private set; }

        /// <summary>
        /// Gets the directory of the report templates.
        /// </summary>
        public string TemplateDir { get; private set; }


        /// <inheritdoc/>
        public override void Init(string exeDir)
        {
            // The base directories must be set first because GetRequiredDirs also returns LangDir
            // and LogDir.
            base.Init(exeDir);
            LibDir = AppendDir(exeDir, "Lib");
            TemplateDir = AppendDir(exeDir, "Templates");
        }

        /// <inheritdoc/>
        public override string[] GetRequiredDirs()
        {
            // The executable directory is not listed, since it already exists when the service
            // runs.
            return new string[] { LangDir, LogDir, LibDir, TemplateDir };
        }

        /// <inheritdoc/>
        public override string[] GetProbingDirs()
        {
            // Assemblies are searched next to the executable first and then in the library folder.
            return new string[] { ExeDir, LibDir };
        }
    }
}
