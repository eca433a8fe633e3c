using Scada.AutoReport.Config;
using Scada.Config;
using Scada.Lang;
using Scada.Log;
using Scada.Reg;
using System.Reflection;

namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// Manages the application operation.
    /// <para>Управляет работой приложения.</para>
    /// </summary>
    public class Manager
    {
        /// <summary>
        /// The application log.
        /// </summary>
        private ILog log;
        /// <summary>
        /// The assembly resolver.
        /// </summary>
        private AssemblyResolver? assemblyResolver;
        /// <summary>
        /// The application logic.
        /// </summary>
        private CoreLogic? coreLogic;


        /// <summary>
        /// Initializes a new instance of the class.
        /// <para>Инициализирует новый экземпляр класса.</para>
        /// </summary>
        public Manager()
        {
            // The stub stands in until StartService creates the log file, so handlers and early
            // calls always have a log.
            log = LogStub.Instance;
            assemblyResolver = null;
            coreLogic = null;
            AppDirs = new AutoReportDirs();

            // Both handlers are attached before StartService runs. AssemblyResolve returns null
            // until the resolver exists.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_OnUnhandledException;
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }


        /// <summary>
        /// Gets the application directories.
        /// </summary>
        public AutoReportDirs AppDirs { get; }


        /// <summary>
        /// Localizes the application.
        /// </summary>
        private bool LocalizeApp()
        {
            // A failed dictionary load is only logged. LocalizeApp always returns true and serves
            // only as a step in the start condition.
            if (!Locale.LoadDictionaries(AppDirs.LangDir, "ScadaCommon", out string errMsg))
                log.WriteError(errMsg);

            // Runs after the dictionary load attempt, whether or not it succeeded.
            CommonPhrases.Init();
            return true;
        }

        /// <summary>
        /// Handles an unhandled exception.
        /// </summary>
        private void CurrentDomain_OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            log.WriteError(args.ExceptionObject as Exception, CommonPhrases.UnhandledException);
        }

        /// <summary>
        /// Handles the AssemblyResolve event of the current domain.
        /// </summary>
        private Assembly? CurrentDomain_AssemblyResolve(object? sender, ResolveEventArgs args)
        {
            string errMsg = "";
            // errMsg stays empty when there is no resolver yet, so nothing is logged.
            Assembly? assembly = assemblyResolver?.Resolve(args.Name, args.RequestingAssembly, out errMsg);

            if (!string.IsNullOrEmpty(errMsg))
                log.WriteError(errMsg);

            return assembly;
        }


        /// <summary>
        /// Starts the service.
        /// </summary>
        public bool StartService()
        {
            // Must come first, because every path used below comes from AppDirs.
            AppDirs.Init(Assembly.GetExecutingAssembly());

            // load the instance configuration
            InstanceConfig instanceConfig = new();
            // English is used while the instance configuration loads; afterwards the configured or
            // default culture replaces it.
            Locale.SetCultureToEnglish();

            if (instanceConfig.Load(InstanceConfig.GetConfigFileName(AppDirs.InstanceDir), out string errMsg))
            {
                Locale.SetCulture(instanceConfig.Culture);
                AppDirs.UpdateLogDir(instanceConfig.LogDir);
            }
            else
            {
                // No log file exists yet, so the error goes to the console.
                Console.WriteLine(errMsg);
                Locale.SetCultureToDefault();
            }

            // create log file
            log = new LogFile(LogFormat.Full, Path.Combine(AppDirs.LogDir, EngineUtils.LogFileName));
            log.WriteBreak();
            log.WriteAction(Locale.IsRussian ?
                "Автоотчёт {0} запущен" :
                "Auto Report {0} started", EngineUtils.AppVersion);

            // create the assembly resolver
            assemblyResolver = new AssemblyResolver(AppDirs.GetProbingDirs());

            // start logic
            AutoReportConfig appConfig = new();
            // Short-circuit order matters: localization runs only if the directories exist, and
            // errMsg holds the message of whichever step failed.
            if (AppDirs.CheckExistence(out errMsg) && LocalizeApp() &&
                appConfig.Load(Path.Combine(AppDirs.ConfigDir, AutoReportConfig.DefaultFileName), out errMsg))
            {
                coreLogic = new CoreLogic(appConfig, AppDirs, log);

                if (coreLogic.StartProcessing())
                    return true;
            }
            else if (!string.IsNullOrEmpty(errMsg))
            {
                log.WriteError(errMsg);
            }

            // Also reached when StartProcessing fails, in which case CoreLogic has already logged
            // the cause.
            log.WriteError(CommonPhrases.ExecutionImpossible);
            return false;
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public void StopService()
        {
            // coreLogic is null when startup failed before it was created.
            coreLogic?.StopProcessing();
            log.WriteAction(Locale.IsRussian ?
                "Автоотчёт остановлен" :
                "Auto Report is stopped");
            log.WriteBreak();
        }
    }
}
