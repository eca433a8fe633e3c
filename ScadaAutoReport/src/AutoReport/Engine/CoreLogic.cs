/*
 * Generates reports automatically for a SCADA service. At start, report builder classes are loaded
 * from assemblies, the active tasks are listed, and the report folder, culture, time zone and
 * dictionaries are set. A background loop then runs until stopped. It rechecks the registration
 * key each local day and deletes expired report folders each UTC day. It also polls Server for
 * task commands, checks schedules, and picks at most one task per pass. Before each task it
 * refreshes the configuration database, then builds the task's reports, optionally zips them and
 * asks Server to mail them. The task list and queue are touched only from the loop thread;
 * StartProcessing must run before StopProcessing has anything to stop.
 */
using Scada.AutoReport.Config;
using Scada.Client;
using Scada.Data.Models;
using Scada.Data.Tables;
using Scada.Dbms;
using Scada.Lang;
using Scada.Log;
using Scada.Protocol;
using Scada.Reg;
using Scada.Report;
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace Scada.AutoReport.Engine
{
    /// <summary>
    /// Represents the application logic.
    /// <para>Представляет логику приложения.</para>
    /// </summary>
    internal class CoreLogic
    {
        /// <summary>
        /// Represents the recommended maximum size of the task queue.
        /// <para>Представляет рекомендованный максимальный размер очереди задач.</para>
        /// </summary>
        public const int MaxTaskQueueSize = 10;
        /// <summary>
        /// The period of receiving commands from Server.
        /// </summary>
        private static readonly TimeSpan ReceiveCmdPeriod = TimeSpan.FromSeconds(10);
        /// <summary>
        /// The full relative path to the channel table.
        /// </summary>
        private static readonly RelativePath ChannelTablePath = new(TopFolder.Base, AppFolder.Root, "cnl.dat");

        private readonly AutoReportConfig appConfig;       // the application configuration
        private readonly AutoReportDirs appDirs;           // the application directories
        private readonly ILog log;                         // the application log
        private readonly ScadaClient scadaClient;          // the client object to send commands and receive data
        private readonly string connStr;                   // the database connection string
        /// <summary>
        /// Keyed by the configured type name. Filled once in PrepareProcessing, and ExecuteTask
        /// looks up each report's TypeName here.
        /// </summary>
        private readonly Dictionary<string, ReportType> reportTypes; // the report types by name
        /// <summary>
        /// Holds only the active tasks, created with null Args. Their ExecFlag is set by a schedule
        /// check or by a plain command, and cleared by the loop after the task is handled.
        /// </summary>
        private readonly List<TaskItem> taskItems;         // the tasks that can be executed
        /// <summary>
        /// Holds copies of tasks that carry an explicit time range from a command. Both filling and
        /// draining happen on the loop thread, so no locking is used.
        /// </summary>
        private readonly Queue<TaskItem> taskQueue;        // the tasks to be launched by command
        private Thread? thread;                            // the main thread
        /// <summary>
        /// Volatile so that the loop thread sees the write made by StopProcessing on another
        /// thread.
        /// </summary>
        private volatile bool terminated;                  // necessary to stop the main thread
        /// <summary>
        /// Stays empty until CreateReportDir assigns it. Report subfolders and outdated-report
        /// cleanup are both rooted here.
        /// </summary>
        private string reportDir;                          // the report directory
        private System.Globalization.CultureInfo reportCulture; // the report culture
        private TimeZoneInfo reportTimeZone;               // the report time zone


        /// <summary>
        /// Initializes a new instance of the class.
        /// <para>Инициализирует новый экземпляр класса.</para>
        /// </summary>
        public CoreLogic(AutoReportConfig appConfig, AutoReportDirs appDirs, ILog log)
        {
            this.appConfig = appConfig ?? throw new ArgumentNullException(nameof(appConfig));
            this.appDirs = appDirs ?? throw new ArgumentNullException(nameof(appDirs));
            this.log = log ?? throw new ArgumentNullException(nameof(log));
            // A command channel number above zero selects Full mode, otherwise Half. The same
            // number also turns on command polling in Execute.
            scadaClient = new ScadaClient(appConfig.ConnectionOptions)
            {
                ClientMode = appConfig.GeneralOptions.CmdCnlNum > 0 ? ClientMode.Full : ClientMode.Half
            };
            // Built once and handed to every report context, so changing the database options
            // needs a restart.
            connStr = ConnectionStringBuilder.BuildConnectionString(appConfig.DbConnectionOptions);
            reportTypes = new Dictionary<string, ReportType>();
            taskItems = new List<TaskItem>();
            taskQueue = new Queue<TaskItem>();
            thread = null;
            terminated = false;
            reportDir = "";
            // These defaults hold until SetReportCulture and SetReportTimeZone replace them. They
            // also remain if those methods fail.
            reportCulture = Locale.Culture;
            reportTimeZone = TimeZoneInfo.Local;
        }


        /// <summary>
        /// Checks the registration key.
        /// </summary>
        private bool CheckReg(bool silent)
        {
            RegUtils.SetCulture();

            if (RegUtils.ValidateKey(appDirs, EngineUtils.ProductCode, out string msg))
            {
                // The silent flag suppresses only the success message; a failed validation is
                // always logged as an error.
                if (!silent)
                    log.WriteAction(msg);
                return true;
            }
            else
            {
                log.WriteError(msg);
                return false;
            }
        }

        /// <summary>
        /// Prepares processing according to the tasks.
        /// </summary>
        private bool PrepareProcessing()
        {
            // check the registration key
            if (!CheckReg(false))
                return false;

            // create report types
            foreach (ReportTypeConfig reportTypeConfig in appConfig.ReportTypes)
            {
                // The name must be non-empty, and the first successfully created type wins for a
                // given name. A config whose creation fails does not block a later config with the
                // same name, because ContainsKey only sees created types.
                if (!string.IsNullOrEmpty(reportTypeConfig.Name) &&
                    !reportTypes.ContainsKey(reportTypeConfig.Name) &&
                    CreateReportType(reportTypeConfig, out ReportType reportType))
                {
                    reportTypes.Add(reportTypeConfig.Name, reportType);
                }
            }

            // At least one usable report type is required, otherwise processing does not start.
            if (reportTypes.Count == 0)
            {
                log.WriteError(Locale.IsRussian ?
                    "Типы отчётов отсутствуют" :
                    "Report types are missing");
                return false;
            }

            // fill the list of tasks that can be executed
            foreach (TaskConfig taskConfig in appConfig.Tasks)
            {
                // Inactive tasks are left out entirely, so a command naming an inactive task's ID
                // is later reported as invalid.
                if (taskConfig.TaskOptions.Active)
                    taskItems.Add(new TaskItem(taskConfig, null));
            }

            if (taskItems.Count == 0)
            {
                log.WriteError(Locale.IsRussian ?
                    "Активные задачи отсутствуют" :
                    "Active tasks are missing");
                return false;
            }

            // other preparation
            CreateReportDir();
            // The culture must be set before LoadDictionaries, since the dictionary file mask is
            // built from the culture name. Failures in these three steps are only logged and do
            // not stop startup.
            SetReportCulture(appConfig.GeneralOptions.Culture);
            SetReportTimeZone(appConfig.GeneralOptions.TimeZone);
            LoadDictionaries();
            return true;
        }

        /// <summary>
        /// Creates a report type according to the configuration.
        /// </summary>
        private bool CreateReportType(ReportTypeConfig reportTypeConfig, out ReportType reportType)
        {
            try
            {
                // The assembly path is relative to the library directory, for example an Assembly
                // value of a DLL name resolves to LibDir plus that name.
                string reportAssemblyName = Path.Combine(appDirs.LibDir, reportTypeConfig.Assembly);
                if (File.Exists(reportAssemblyName))
                {
                    Assembly reportAssembly = Assembly.LoadFrom(reportAssemblyName);
                    // Passing true makes a missing class throw; the catch below then logs it, and
                    // the type is skipped.
                    Type builderType = reportAssembly.GetType(reportTypeConfig.BuilderClass, true)!;

                    // IsSubclassOf requires strict derivation, so ReportBuilder itself is rejected
                    // as well as unrelated classes.
                    if (builderType.IsSubclassOf(typeof(ReportBuilder)))
                    {
                        reportType = new ReportType(reportTypeConfig)
                        {
                            BuilderType = builderType
                        };
                        return true;
                    }
                    else
                    {
                        log.WriteError(Locale.IsRussian ?
                            "Невозможно создать тип отчёта {0}. Заданный класс не является построителем отчётов" :
                            "Unable to create report type {0}. Specified class is not a report builder", reportTypeConfig.Name);
                    }
                }
                else
                {
                    log.WriteError(Locale.IsRussian ?
                        "Невозможно создать тип отчёта {0}. Файл {1} не найден" :
                        "Unable to create report type {0}. File {1} not found", reportTypeConfig.Name, reportAssemblyName);
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ex, Locale.IsRussian ?
                    "Ошибка при создании типа отчёта {0}" :
                    "Error creating report type {0}", reportTypeConfig.Name);
            }

            // Every failure path reaches this point with the out value null; callers must check
            // the return value before using it.
            reportType = null!;
            return false;
        }

        /// <summary>
        /// Creates the report directory according to the configuration.
        /// </summary>
        private void CreateReportDir()
        {
            try
            {
                // Without a configured path, the folder is Reports beside the executable's
                // directory, resolved to a full path. A configured path is used as written.
                reportDir = string.IsNullOrEmpty(appConfig.GeneralOptions.ReportDir) ?
                    ScadaUtils.NormalDir(Path.GetFullPath(Path.Combine(appDirs.ExeDir, "..", "Reports"))) :
                    appConfig.GeneralOptions.ReportDir;

                // CreateDirectory also succeeds when the folder already exists, so restarts keep
                // existing reports.
                Directory.CreateDirectory(reportDir);
                log.WriteInfo(Locale.IsRussian ?
                    "Директория отчётов: {0}" :
                    "Report directory: {0}", reportDir);
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка при создании директории отчётов" :
                    "Error creating report directory"));
            }
        }

        /// <summary>
        /// Sets the report culture.
        /// </summary>
        private void SetReportCulture(string cultureName)
        {
            try
            {
                // An unknown culture name makes GetCultureInfo throw. The catch logs it, and
                // reportCulture keeps its earlier value, Locale.Culture.
                reportCulture = string.IsNullOrEmpty(cultureName) ?
                    Locale.Culture : System.Globalization.CultureInfo.GetCultureInfo(cultureName);
                log.WriteInfo(Locale.IsRussian ?
                    "Культура отчётов: {0}, {1}" :
                    "Report culture: {0}, {1}", reportCulture.Name, reportCulture.NativeName);
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка при установке культуры отчётов" :
                    "Error setting report culture"));
            }
        }

        /// <summary>
        /// Sets the report time zone.
        /// </summary>
        private void SetReportTimeZone(string timeZoneId)
        {
            try
            {
                // An unknown time zone ID makes FindSystemTimeZoneById throw. The catch logs it,
                // and the local time zone stays in effect.
                reportTimeZone = string.IsNullOrEmpty(timeZoneId) ?
                    TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
                log.WriteInfo(Locale.IsRussian ?
                    "Часовой пояс отчётов: {0}" :
                    "Report time zone: {0}", reportTimeZone.DisplayName);
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка при установке часового пояса отчётов" :
                    "Error setting report time zone"));
            }
        }

        /// <summary>
        /// Loads dictionaries.
        /// </summary>
        private void LoadDictionaries()
        {
            try
            {
                // For a culture named ru-RU the mask is *.ru-RU.xml. A missing language folder
                // throws on enumeration and is logged by the catch below.
                foreach (FileInfo dictFileInfo in new DirectoryInfo(appDirs.LangDir).EnumerateFiles("*." + reportCulture.Name + ".xml"))
                {
                    if (Locale.LoadDictionaries(dictFileInfo.FullName, out string errMsg))
                    {
                        log.WriteAction(Locale.IsRussian ?
                            "Загружены словари из файла {0}" :
                            "Dictionaries loaded from file {0}", dictFileInfo.Name);
                    }
                    else
                    {
                        log.WriteError(errMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка при загрузке словарей" :
                    "Error loading dictionaries"));
            }
        }

        /// <summary>
        /// Executes the application logic.
        /// </summary>
        private void Execute()
        {
            // variables
            DateTime lastLocalDate = DateTime.Now.Date;     // last local date to determine moment of the day change, [Local time kind]
            // lastLocalDate starts at today, so the key checked during startup is not rechecked
            // until the local date changes. lastUtcDate starts at MinValue, so outdated reports
            // are deleted on the first pass.
            DateTime lastUtcDate = DateTime.MinValue;       // last UTC date to determine moment of the day change
            // MinValue makes the first pass poll commands immediately.
            DateTime lastReceiveCmdTime = DateTime.MinValue; // last datetime of receiving commands, [UTC time kind]
            // MinValue forces a full download of the configuration database before the first task
            // runs.
            DateTime configModTime = DateTime.MinValue;     // last modified time of the configuration database
            ConfigDataset? configDataset = null;            // the received configuration database
            // Kept across passes so FindTaskToExecute resumes its round-robin search where it
            // stopped.
            int taskIndex = 0;                              // the task index to determine which task should be considered

            // infinite loop
            while (!terminated)
            {
                try
                {
                    // get the current server UTC and local time
                    DateTime utcNow = DateTime.UtcNow;
                    // Local time drives schedules and the key check, while UTC drives retention
                    // and the command polling period.
                    DateTime localNow = utcNow.ToLocalTime();

                    // check the registration key
                    if (lastLocalDate != localNow.Date)
                    {
                        lastLocalDate = localNow.Date;
                        // A failed daily check ends the loop for good; the thread exits, and
                        // StopProcessing later just joins a finished thread.
                        if (!CheckReg(true))
                        {
                            // log end of logic processing
                            log.WriteError(CommonPhrases.ExecutionImpossible);
                            terminated = true;
                            break;
                        }
                    }

                    // delete outdated reports
                    if (lastUtcDate != utcNow.Date)
                    {
                        lastUtcDate = utcNow.Date;
                        // Runs once per UTC day, including the first pass after start.
                        DeleteOutdatedReports(utcNow);
                    }

                    // receive commands
                    if (appConfig.GeneralOptions.CmdCnlNum > 0 && utcNow - lastReceiveCmdTime >= ReceiveCmdPeriod)
                    {
                        // Commands are polled at most once every ten seconds, and only when a
                        // command channel is configured.
                        lastReceiveCmdTime = utcNow;
                        ReceiveCommands();
                    }

                    // check task schedules
                    taskItems.ForEach(t => t.CheckSchedule(localNow));

                    // find a task for execution
                    if (FindTaskToExecute(ref taskIndex, out TaskItem taskItem))
                    {
                        // The database is refreshed only when a task is about to run. When it is
                        // unchanged, the method returns true and the earlier dataset is kept.
                        if (RefreshConfigDatabase(ref configDataset, ref configModTime))
                        {
                            // configDataset is non-null here. A true result means either a
                            // download just succeeded, or the stored time matched, which only
                            // survives a successful download because failures reset it to
                            // MinValue.
                            ExecuteTask(taskItem, CreateReportContext(configDataset!));
                        }
                        else
                        {
                            log.WriteWarning(Locale.IsRussian ?
                                "Выполнение задачи {0} отменено" :
                                "Task {0} canceled", taskItem);
                        }
                        // The flag is cleared whether the task ran or was canceled, so a run that
                        // could not get the configuration is dropped, not retried. For a queued
                        // copy, clearing the flag has no further effect.
                        taskItem.ExecFlag = false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in one pass is logged, and the loop continues after the usual
                    // pause.
                    log.WriteError(ex, CommonPhrases.LogicLoopError);
                }
                finally
                {
                    // pause before next iteration
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Deletes reports older than the maximum report retention period.
        /// </summary>
        private void DeleteOutdatedReports(DateTime utcNow)
        {
            try
            {
                // With Retention 7 and utcNow during some day D, retentionDate is midnight of D
                // minus 7. Folders dated D minus 8 or earlier are deleted, and the folder for D
                // minus 7 is kept.
                DateTime retentionDate = utcNow.AddDays(-appConfig.GeneralOptions.Retention).Date;

                log.WriteAction(Locale.IsRussian ?
                    "Удаление отчётов старше, чем {0}" :
                    "Delete reports older than {0}", ScadaUtils.ToLocalizedDateString(retentionDate));

                DirectoryInfo reportRootDirInfo = new(reportDir);

                // The expected layout is reportDir/taskName/date. Only second-level folders are
                // examined; files at either level are left alone.
                foreach (DirectoryInfo taskDirInfo in reportRootDirInfo.EnumerateDirectories("*", SearchOption.TopDirectoryOnly))
                {
                    foreach (DirectoryInfo dateDirInfo in taskDirInfo.EnumerateDirectories("*", SearchOption.TopDirectoryOnly))
                    {
                        // delete reports in the directory with outdated date
                        if (DateTime.TryParse(dateDirInfo.Name, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date) &&
                            date < retentionDate)
                        {
                            // Folders whose names do not parse as a date are kept. The date-named
                            // folders are written from local time in ExecuteTask, while the cutoff
                            // here is a UTC date. Delete with true removes reports and archives
                            // inside. An exception stops the scan until the next UTC day.
                            dateDirInfo.Delete(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка при удалении устаревших отчётов" :
                    "Error deleting outdated reports"));
            }
        }

        /// <summary>
        /// Receives commands from Server.
        /// </summary>
        private void ReceiveCommands()
        {
            try
            {
                // Drains every pending command in one call, stopping when GetCommand returns null.
                while (true)
                {
                    TeleCommand? command = scadaClient.GetCommand();
                    if (command == null)
                        break;

                    // Commands with channel number 0 or for other channels are skipped without
                    // logging.
                    if (command.CnlNum > 0)
                    {
                        if (command.CnlNum == appConfig.GeneralOptions.CmdCnlNum)
                        {
                            bool commandReceived = false;
                            int taskID = 0;
                            TaskArgs? taskArgs = null;

                            // Two formats are accepted. Without data, the command value is the
                            // task ID, so a value of 3 flags task 3. With data, key/value
                            // arguments must include cmd=ExecTask, plus taskID, startTime and
                            // endTime, the times read as UTC.
                            if (command.CmdData == null || command.CmdData.Length == 0)
                            {
                                // The cast truncates, so a command value of 3.7 selects task 3.
                                taskID = (int)command.CmdVal;
                            }
                            else
                            {
                                IDictionary<string, string> cmdArgs = command.GetCmdDataArgs();
                                // Any other cmd value leaves taskID at 0, and the command is
                                // reported as invalid below.
                                if (cmdArgs.GetValueAsString("cmd", "") == "ExecTask")
                                {
                                    taskID = cmdArgs.GetValueAsInt("taskID", 0);
                                    taskArgs = new TaskArgs
                                    {
                                        StartTime = cmdArgs.GetValueAsDateTime("startTime", DateTimeKind.Utc),
                                        EndTime = cmdArgs.GetValueAsDateTime("endTime", DateTimeKind.Utc)
                                    };
                                }
                            }

                            // IDs below 1 are never matched, and if several tasks share an ID,
                            // only the first in the list is used.
                            if (taskID > 0)
                            {
                                // find the appropriate task
                                foreach (TaskItem taskItem in taskItems)
                                {
                                    if (taskItem.Config.TaskOptions.ID == taskID)
                                    {
                                        log.WriteAction(Locale.IsRussian ?
                                            "Получена команда на выполнение задачи {0}" :
                                            "Received command to execute task {0}", taskItem);

                                        if (taskArgs == null)
                                        {
                                            // A plain command only raises the flag, so repeated
                                            // commands before the task runs produce a single run.
                                            taskItem.ExecFlag = true;
                                        }
                                        else if (taskQueue.Count < MaxTaskQueueSize)
                                        {
                                            taskQueue.Enqueue(new TaskItem(taskItem.Config, taskArgs) { ExecFlag = true });
                                        }
                                        else
                                        {
                                            // The command is dropped, yet it still counts as
                                            // received, so no invalid-command error follows.
                                            log.WriteError(Locale.IsRussian ?
                                                "Превышен максимальный размер очереди задач" :
                                                "The maximum size of the task queue is exceeded");
                                        }

                                        commandReceived = true;
                                        break;
                                    }
                                }
                            }

                            // Covers an unknown task ID, a zero ID, and data without the ExecTask
                            // command.
                            if (!commandReceived)
                            {
                                log.WriteError(Locale.IsRussian ?
                                    "Получена некорректная команда" :
                                    "Invalid command received");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка при приёме команд от Сервера" :
                    "Error receiving commands from Server"));
            }
        }

        /// <summary>
        /// Refreshes the configuration database.
        /// </summary>
        private bool RefreshConfigDatabase(ref ConfigDataset? configDataset, ref DateTime lastWriteTime)
        {
            log.WriteAction(Locale.IsRussian ?
                "Приём базы конфигурации" :
                "Receive the configuration database");

            // check the connection
            try
            {
                // Only the server-ready flag decides whether to continue; any exception is logged
                // and cancels the task.
                scadaClient.GetStatus(out bool serverIsReady, out bool lineIsActive);
                if (!serverIsReady)
                {
                    log.WriteError(Locale.IsRussian ?
                        "Сервер не готов" :
                        "Server is not ready");
                    return false;
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка при проверке соединения с сервером" :
                    "Error checking server connection"));
                return false;
            }

            // do not refresh the configuration if it has not been changed
            try
            {
                // The channel table's modification time stands for the whole configuration, so
                // changes that leave it untouched go unnoticed here.
                ShortFileInfo fileInfo = scadaClient.GetFileInfo(ChannelTablePath);
                // A time of MinValue skips the change check and always downloads the full
                // database.
                if (fileInfo.LastWriteTime > DateTime.MinValue)
                {
                    if (lastWriteTime < fileInfo.LastWriteTime)
                    {
                        // The stored time is advanced before the download, so a later call with
                        // the same time counts as unchanged; a failed download resets it.
                        lastWriteTime = fileInfo.LastWriteTime;
                    }
                    else
                    {
                        log.WriteAction(Locale.IsRussian ?
                            "База конфигурации не изменилась" :
                            "The configuration database has not changed");
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка при получении времени изменения базы конфигурации" :
                    "Error receiving modification time of the configuration database"));
                return false;
            }

            // load the configuration database
            string tableName = CommonPhrases.UndefinedTable;
            try
            {
                // The ref variable gets the new dataset at once, so while tables download, the
                // caller's variable holds the incomplete set until the catch clears it.
                configDataset = new ConfigDataset();

                foreach (IBaseTable table in configDataset.AllTables)
                {
                    // tableName tracks the table being downloaded, so the error message names the
                    // one that failed.
                    tableName = table.Title;
                    scadaClient.DownloadBaseTable(table);
                }

                tableName = CommonPhrases.UndefinedTable;
                // Init runs only after every table has been downloaded, and a failure there is
                // reported with the undefined-table name.
                configDataset.Init();

                log.WriteAction(Locale.IsRussian ?
                    "База конфигурации получена успешно" :
                    "The configuration database has been received successfully");
                return true;
            }
            catch (Exception ex)
            {
                log.WriteError(ex, Locale.IsRussian ?
                    "Ошибка при приёме базы конфигурации, таблица {0}" :
                    "Error receiving the configuration database, the {0} table", tableName);
                // The partial dataset is discarded rather than kept, and the next call downloads
                // the tables again.
                configDataset = null;
                lastWriteTime = DateTime.MinValue;
                return false;
            }
        }

        /// <summary>
        /// Finds a task to execute.
        /// </summary>
        private bool FindTaskToExecute(ref int taskIndex, out TaskItem taskItem)
        {
            // get a task from the task queue 
            if (taskQueue.TryDequeue(out TaskItem? ti))
            {
                // Queued tasks with explicit ranges take priority over any flagged task.
                taskItem = ti!;
                return true;
            }

            // get a task considering resource sharing
            for (int i = 0; i < taskItems.Count; i++)
            {
                // switch to the next task
                ti = taskItems[taskIndex];

                // Round robin: with three tasks, taskIndex 1 and only task 0 flagged, tasks 1, 2
                // and 0 are checked in turn. Task 0 is returned, and taskIndex ends at 1, so the
                // next search starts after it.
                if (++taskIndex == taskItems.Count)
                    taskIndex = 0;

                if (ti.ExecFlag)
                {
                    taskItem = ti;
                    return true;
                }
            }

            // No queued or flagged task was found; the caller ignores the out value when false is
            // returned.
            taskItem = null!;
            return false;
        }

        /// <summary>
        /// Executes the task.
        /// </summary>
        private void ExecuteTask(TaskItem taskItem, IReportContext reportContext)
        {
            try
            {
                Stopwatch stopwatch = Stopwatch.StartNew();
                DateTime utcNow = DateTime.UtcNow;
                DateTime localNow = utcNow.ToLocalTime();
                log.WriteAction(Locale.IsRussian ?
                    "Запуск задачи {0}" :
                    "Start task {0}", taskItem);

                // prepare the report directory
                TaskOptions taskOptions = taskItem.Config.TaskOptions;
                // The subfolder is reportDir/taskName/yyyy-MM-dd by local date.
                // DeleteOutdatedReports parses this same format with the invariant culture.
                string reportSubdir = Path.Combine(reportDir, taskOptions.Name, localNow.ToString("yyyy-MM-dd"));
                Directory.CreateDirectory(reportSubdir);

                // determine common time bounds
                DateTime startTime, endTime;
                if (taskItem.Args == null)
                {
                    // The start date is taken from the current time in the report time zone and
                    // then converted from that zone to UTC, as the asserts below require.
                    DateTime utcStartTime = TimeZoneInfo.ConvertTimeToUtc(EngineUtils
                        .GetActualStartDate(TimeZoneInfo.ConvertTimeFromUtc(utcNow, reportTimeZone),
                            taskOptions.StartDate, reportCulture), reportTimeZone);
                    // The start time is passed by ref, so GetEndTime may adjust it; startTime is
                    // read back afterwards.
                    endTime = ReportUtils.GetEndTime(ref utcStartTime, taskOptions.Period, taskOptions.PeriodUnit);
                    startTime = utcStartTime;
                    Debug.Assert(startTime.Kind == DateTimeKind.Utc);
                    Debug.Assert(endTime.Kind == DateTimeKind.Utc);
                }
                else
                {
                    // Bounds supplied by a command are used as given, without any start-date rule.
                    startTime = taskItem.Args.StartTime;
                    endTime = taskItem.Args.EndTime;
                    Debug.Assert(startTime.Kind == DateTimeKind.Utc);
                    Debug.Assert(endTime.Kind == DateTimeKind.Utc);
                }

                // build reports
                List<string> reportFileNames = new(taskItem.Config.Reports.Count);

                // Each report is built in its own try block, so one failure is logged and the
                // remaining reports still run.
                foreach (ReportConfig reportConfig in taskItem.Config.Reports.Where(r => r.Active))
                {
                    try
                    {
                        // create report builder
                        if (!reportTypes.TryGetValue(reportConfig.TypeName, out ReportType? reportType))
                        {
                            throw new ScadaException(Locale.IsRussian ?
                                "Тип отчёта {0} не найден" :
                                "Report type {0} not found", reportConfig.TypeName);
                        }

                        if (!reportType.SupportedFormats.Contains(reportConfig.Format))
                        {
                            throw new ScadaException(Locale.IsRussian ?
                                "Формат {0} не поддерживается" :
                                "Format {0} not supported", reportConfig.Format);
                        }

                        // A new builder is created for each report, passing the report context as
                        // its single constructor argument.
                        ReportBuilder reportBuilder =
                            (ReportBuilder)Activator.CreateInstance(reportType.BuilderType, [reportContext])!;

                        // generate report
                        string reportFileName = Path.Combine(reportSubdir, ReportUtils.BuildFileName(
                            reportConfig.Prefix, localNow, reportConfig.Format));
                        ReportArgs reportArgs = new()
                        {
                            StartTime = startTime,
                            EndTime = endTime,
                            ArchiveCode = reportConfig.ArchiveCode,
                            Format = reportConfig.Format
                        };
                        reportArgs.CustomArgs.MergeWith(reportConfig.CustomArgs, true);

                        try
                        {
                            using Stream stream = new FileStream(reportFileName, FileMode.Create, FileAccess.ReadWrite);
                            reportBuilder.Generate(reportArgs, stream);
                        }
                        catch
                        {
                            // A partly written file is removed before rethrowing, so only complete
                            // reports are listed and mailed.
                            File.Delete(reportFileName);
                            throw;
                        }

                        reportFileNames.Add(reportFileName);
                        log.WriteAction(string.Format(Locale.IsRussian ?
                            "Отчёт сохранён в файл {0}" :
                            "Report saved to file {0}", reportFileName));
                    }
                    catch (ScadaException ex)
                    {
                        log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                            "Ошибка при генерации отчёта {0}" :
                            "Error generating report {0}", reportConfig.Prefix));
                    }
                    catch (Exception ex)
                    {
                        log.WriteError(ex, Locale.IsRussian ?
                            "Ошибка при генерации отчёта {0}" :
                            "Error generating report {0}", reportConfig.Prefix);
                    }
                }

                // process generated reports
                if (reportFileNames.Count > 0)
                {
                    // pack reports
                    if (appConfig.GeneralOptions.PackReports)
                    {
                        // With a task named Daily, the archive is Daily_ followed by the local
                        // date and time, plus .zip, placed beside the reports.
                        string arcFileName = Path.Combine(reportSubdir,
                            taskOptions.Name + "_" + localNow.ToString("yyyy-MM-dd_HH-mm-ss") + ".zip");
                        if (PackReports(reportFileNames, arcFileName))
                        {
                            // On success the list holds only the archive; if packing fails, the
                            // original files stay listed and are mailed instead.
                            reportFileNames.Clear();
                            reportFileNames.Add(arcFileName);
                        }
                    }

                    // send reports by email
                    if (appConfig.GeneralOptions.MailCnlNum > 0 && taskItem.Config.MailOptions.Enabled)
                    {
                        // Mailing requires both a global mail channel number above zero and mail
                        // enabled for this task.
                        SendEmailCommand(taskItem.Config.MailOptions, reportFileNames);
                    }
                }
                else
                {
                    // Every active report failed, or the task has no active reports; nothing is
                    // packed or mailed.
                    log.WriteError(Locale.IsRussian ?
                        "Отчёты не были сгенерированы" :
                        "Reports were not generated");
                }

                log.WriteAction(Locale.IsRussian ?
                    "Задача выполнена за {0} с" :
                    "Task completed in {0} sec", (int)stopwatch.Elapsed.TotalSeconds);
            }
            catch (Exception ex)
            {
                log.WriteError(ex, Locale.IsRussian ?
                    "Ошибка при выполнении задачи {0}" :
                    "Error executing task {0}", taskItem);
            }
        }

        /// <summary>
        /// Creates a report context.
        /// </summary>
        private ReportContext CreateReportContext(ConfigDataset configDataset)
        {
            // A new context is built for each task run. It shares the single client and the
            // current dataset, and carries the culture, time zone and folders set during
            // preparation.
            return new ReportContext
            {
                ConfigDatabase = configDataset,
                ScadaClient = scadaClient,
                ConnectionString = connStr,
                Culture = reportCulture,
                TimeZone = reportTimeZone,
                Username = appConfig.ConnectionOptions.Username,
                ConfigDir = appDirs.ConfigDir,
                TemplateDir = appDirs.TemplateDir,
                CssPath = appConfig.GeneralOptions.CssPath
            };
        }

        /// <summary>
        /// Packs reports.
        /// </summary>
        private bool PackReports(List<string> reportFileNames, string arcFileName)
        {
            try
            {
                // FileShare.Read lets other readers open the archive while it is written; Create
                // overwrites an archive of the same name.
                using (FileStream arcStream =
                    new(arcFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    using ZipArchive archive = new(arcStream, ZipArchiveMode.Create);

                    // pack report files
                    foreach (string reportFileName in reportFileNames)
                    {
                        // Entries use only the file name, so the archive is flat. Two reports with
                        // the same file name would cause a duplicate-entry problem.
                        archive.CreateEntryFromFile(reportFileName, Path.GetFileName(reportFileName),
                            CompressionLevel.Optimal);
                    }

                    // The source files are deleted only when every entry has been written, so a
                    // failure leaves them to be mailed.
                    reportFileNames.ForEach(File.Delete);

                    log.WriteAction(Locale.IsRussian ?
                        "Отчёты упакованы в архив {0}" :
                        "Reports packed in archive {0}", arcFileName);

                    // True tells ExecuteTask to swap the file list for the archive.
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ex, Locale.IsRussian ?
                    "Ошибка при упаковке отчётов" :
                    "Error packing reports");
                return false;
            }
        }

        /// <summary>
        /// Sends an email command to send reports by email.
        /// </summary>
        private void SendEmailCommand(MailOptions mailOptions, List<string> attachments)
        {
            try
            {
                StringBuilder sb = new();
                // The text is To;Subject;Message; followed by a newline, then the attachment paths
                // joined by a comma and newline, giving for two files To;Subject;Message;, path1,,
                // path2 on three lines.
                sb.Append(mailOptions.To).Append(';')
                    .Append(mailOptions.Subject).Append(';')
                    .Append(mailOptions.Message).Append(";\n")
                    .Append(string.Join(",\n", attachments));

                // The text is sent as command data to the mail channel under the client's user ID,
                // with validation and status update skipped.
                CommandResult cmdResult = scadaClient.SendCommand(new TeleCommand(
                    appConfig.GeneralOptions.MailCnlNum, TeleCommand.StringToCmdData(sb.ToString()),
                    scadaClient.UserID), WriteCommandFlags.SkipValidation | WriteCommandFlags.SkipStatusUpdate);

                if (cmdResult.IsSuccessful)
                {
                    log.WriteAction(Locale.IsRussian ?
                        "Команда отправки отчётов по электронной почте отправлена успешно" :
                        "Command to send reports by email has been sent successfully");
                }
                else
                {
                    // A rejected command is logged as an action with the server's error message;
                    // no retry is made.
                    log.WriteAction(Locale.IsRussian ?
                        "Не удалось отправить команду для отправки отчётов по электронной почте: {0}" :
                        "Unable to send command to send reports by email: {0}", cmdResult.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ScadaUtils.BuildErrorMessage(ex, Locale.IsRussian ?
                    "Ошибка отправки команды для отправки отчётов по электронной почте" :
                    "Error sending command to send reports by email"));
            }
        }


        /// <summary>
        /// Starts data processing.
        /// </summary>
        /// <remarks>Method is called when the service starts.</remarks>
        public bool StartProcessing()
        {
            try
            {
                // Only the first call starts the thread. A later call while it runs logs that
                // logic is already started and still returns true.
                if (thread == null)
                {
                    log.WriteAction(CommonPhrases.StartLogic);

                    if (PrepareProcessing())
                    {
                        thread = new Thread(Execute);
                        thread.Start();
                    }
                }
                else
                {
                    log.WriteAction(CommonPhrases.LogicAlreadyStarted);
                }

                // False means preparation failed and no thread was created, for example with no
                // report types or no active tasks.
                return thread != null;
            }
            catch (Exception ex)
            {
                log.WriteError(ex, CommonPhrases.StartLogicError);
                return false;
            }
        }

        /// <summary>
        /// Stops data processing.
        /// </summary>
        /// <remarks>Method is called when the service stops.</remarks>
        public void StopProcessing()
        {
            try
            {
                if (thread != null)
                {
                    terminated = true;

                    // Waits up to ten seconds for the loop to notice the flag. If a long report is
                    // still running, the thread is left alive and only its reference is cleared.
                    if (thread.Join(10000))
                    {
                        log.WriteAction(CommonPhrases.LogicStopped);
                    }
                    else
                    {
                        log.WriteAction(CommonPhrases.UnableToStopLogic);
                    }

                    thread = null;
                }
            }
            catch (Exception ex)
            {
                log.WriteError(ex, CommonPhrases.StopLogicError);
            }
        }
    }
}
