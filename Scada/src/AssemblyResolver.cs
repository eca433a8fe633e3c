using System.Reflection;

namespace Scada;

/// <summary>
/// Finds the assemblies that the runtime cannot resolve in the probing directories.
/// <para>Находит сборки в директориях поиска.</para>
/// </summary>
public class AssemblyResolver
{
    /// <summary>
    /// The directories in which assemblies are searched.
    /// </summary>
    private readonly string[] probingDirs;

    /// <summary>
    /// Initializes a new instance of the class.
    /// </summary>
    public AssemblyResolver(string[] probingDirs)
    {
        this.probingDirs = probingDirs ?? throw new ArgumentNullException(nameof(probingDirs));
    }

    /// <summary>
    /// Loads the assembly with the specified full name from the first probing directory that holds
    /// its file. Returns null if it is not found.
    /// </summary>
    public Assembly? Resolve(string assemblyName, Assembly? requestingAssembly, out string errMsg)
    {
        errMsg = "";

        try
        {
            string fileName = new AssemblyName(assemblyName).Name + ".dll";

            foreach (string dir in probingDirs)
            {
                string path = Path.Combine(dir, fileName);

                if (File.Exists(path))
                    return Assembly.LoadFrom(path);
            }
        }
        catch (Exception ex)
        {
            errMsg = ScadaUtils.BuildErrorMessage(ex, "Error resolving assembly {0} requested by {1}",
                assemblyName, requestingAssembly?.FullName ?? "-");
        }

        return null;
    }
}
