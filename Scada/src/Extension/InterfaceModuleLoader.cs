/*
 * Collects concrete classes that implement TInterface through a fluent builder. A caller uses
 * Create, then any mix of LoadModuleTypes (dll files in a folder), LoadFromCurrentAssembly and
 * LoadFromAppDomain, then ForEach to act on the gathered types. The HashSet drops a type found by
 * more than one load. Files or assemblies that fail to load or enumerate are skipped silently.
 */
using System.Reflection;

namespace Scada.Extension;

public class InterfaceModuleLoader<TInterface>
{
    readonly HashSet<Type> _moduleTypes = new HashSet<Type>();


    private InterfaceModuleLoader()
    {
    }

    public static InterfaceModuleLoader<TInterface> Create()
    {
        return new InterfaceModuleLoader<TInterface>();
    }


    /// <summary>
    ///     从指定目录加载所有 dll，并筛选实现 TInterface 的类
    /// </summary>
    public InterfaceModuleLoader<TInterface> LoadModuleTypes(string dir, string searchPattern)
    {
        if (!Directory.Exists(dir))
            return this;

        var dllFiles = Directory.GetFiles(dir, searchPattern);

        foreach (var dll in dllFiles)
            try
            {
                var asm = Assembly.LoadFrom(dll);
                AddMatchingTypes(asm);
            }
            catch
            {
                //ignore
            }

        return this;
    }


    /// <summary>
    ///     从当前程序集加载实现
    /// </summary>
    public InterfaceModuleLoader<TInterface> LoadFromCurrentAssembly()
    {
        // GetExecutingAssembly returns the assembly that contains this loader, not the caller's
        // assembly.
        var asm = Assembly.GetExecutingAssembly();
        AddMatchingTypes(asm);
        return this;
    }

    /// <summary>
    ///     遍历当前类型列表
    /// </summary>
    public InterfaceModuleLoader<TInterface> ForEach(Action<Type> action)
    {
        foreach (var t in _moduleTypes) action(t);

        return this;
    }


    private void AddMatchingTypes(Assembly asm)
    {
        try
        {
            // If GetTypes throws for an assembly, for example because one of its types cannot
            // load, that assembly contributes no types at all.
            foreach (var t in asm.GetTypes())
                if (typeof(TInterface).IsAssignableFrom(t) &&
                    t is { IsClass: true, IsAbstract: false })
                    _moduleTypes.Add(t);
        }
        catch
        {
            // ignore
        }
    }


    /// <summary>
    ///     从当前 AppDomain 已加载的所有程序集中查找实现
    /// </summary>
    public InterfaceModuleLoader<TInterface> LoadFromAppDomain()
    {
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();

        foreach (var asm in assemblies) AddMatchingTypes(asm);

        return this;
    }
}
