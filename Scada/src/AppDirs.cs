using System.Reflection;

namespace Scada;

/// <summary>
/// The directories of an application. The instance directory is the parent of the executable one.
/// <para>Директории приложения.</para>
/// </summary>
public class AppDirs
{
    public AppDirs()
    {
        ExeDir = InstanceDir = ConfigDir = LangDir = LogDir = "";
    }

    /// <summary>
    /// Gets the directory of the executable file.
    /// </summary>
    public string ExeDir { get; protected set; }

    /// <summary>
    /// Gets the directory of the system instance.
    /// </summary>
    public string InstanceDir { get; protected set; }

    /// <summary>
    /// Gets the directory of the configuration.
    /// </summary>
    public string ConfigDir { get; protected set; }

    /// <summary>
    /// Gets the directory of the language files.
    /// </summary>
    public string LangDir { get; protected set; }

    /// <summary>
    /// Gets the directory of the log files.
    /// </summary>
    public string LogDir { get; protected set; }

    /// <summary>
    /// Appends the subdirectory to the directory and normalizes the result.
    /// </summary>
    protected static string AppendDir(string dir, string subdir) => ScadaUtils.NormalDir(Path.Combine(dir, subdir));

    /// <summary>
    /// Initializes the directories from the location of the assembly.
    /// </summary>
    public void Init(Assembly assembly) => Init(Path.GetDirectoryName(assembly.Location) ?? AppContext.BaseDirectory);

    /// <summary>
    /// Initializes the directories based on the executable directory.
    /// </summary>
    public virtual void Init(string exeDir)
    {
        ExeDir = ScadaUtils.NormalDir(Path.GetFullPath(exeDir));
        InstanceDir = ScadaUtils.NormalDir(Path.GetFullPath(Path.Combine(ExeDir, "..")));
        ConfigDir = AppendDir(ExeDir, "Config");
        LangDir = AppendDir(ExeDir, "Lang");
        LogDir = AppendDir(ExeDir, "Log");
    }

    /// <summary>
    /// Sets the log directory unless the given one is empty; a relative path is taken from the
    /// instance directory.
    /// </summary>
    public void UpdateLogDir(string? logDir)
    {
        if (!string.IsNullOrWhiteSpace(logDir))
            LogDir = ScadaUtils.NormalDir(Path.Combine(InstanceDir, logDir));
    }

    /// <summary>
    /// Gets the directories that must exist.
    /// </summary>
    public virtual string[] GetRequiredDirs() => [ConfigDir, LangDir, LogDir];

    /// <summary>
    /// Gets the directories in which assemblies are searched.
    /// </summary>
    public virtual string[] GetProbingDirs() => [ExeDir];

    /// <summary>
    /// Checks that the required directories exist.
    /// </summary>
    public bool CheckExistence(out string errMsg)
    {
        string[] missing = GetRequiredDirs().Where(dir => !Directory.Exists(dir)).ToArray();
        errMsg = missing.Length == 0 ? "" : "Directories not found:" + Environment.NewLine +
            string.Join(Environment.NewLine, missing);
        return missing.Length == 0;
    }
}
