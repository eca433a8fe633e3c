/*
 * Drives the Auto Report core logic through reflection on its private members, inside a temporary
 * folder with a file log. The tests cover the startup refusal, a task run with packing and
 * mailing, a failed table download, a packing failure, logged errors for bad report settings,
 * command handling and retention cleanup. Prepare repeats the setup that follows the registration
 * check, so the tests reach the processing code without passing that check. TestReportBuilder
 * writes the start time, end time and the "k" argument separated by spaces, which the task test
 * splits to see what the engine passed.
 */
using System.Globalization;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Scada.AutoReport.Config;
using Scada.AutoReport.Engine;
using Scada.Client;
using Scada.Data.Models;
using Scada.Data.Tables;
using Scada.Log;
using Scada.Report;

namespace Scada.Tests;

/// <summary>
/// The report builder that the test configuration names, loaded from the test assembly.
/// </summary>
public class TestReportBuilder(IReportContext reportContext) : ReportBuilder(reportContext)
{
    public override void Generate(ReportArgs args, Stream outStream)
    {
        using StreamWriter writer = new(outStream);
        // The round-trip "O" format keeps the DateTimeKind, so the test can assert that the start
        // time is UTC.
        writer.Write($"{args.StartTime:O} {args.EndTime:O} {args.CustomArgs["k"]}");
    }
}

[Collection("AutoReport")]
public class AutoReportServiceTests
{
    /// <summary>
    /// These flags find only private instance members; a wrong name makes GetMethod or GetField
    /// return null, and the call then ends in NullReferenceException.
    /// </summary>
    private const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// xUnit creates a new class instance for each test, so every test gets its own temporary
    /// folder and its own copy of the sample configuration.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory().FullName;
    private readonly AutoReportConfig config = AutoReportConfigTests.CreateConfig();

    private string LogText => File.ReadAllText(Path.Combine(dir, "test.log"));

    /// <summary>
    /// Invoke writes out and ref results back into the args array, which is how Prepare reads the
    /// created ReportType from args[1].
    /// </summary>
    private static object? Call(object obj, string name, params object?[] args) =>
        obj.GetType().GetMethod(name, Flags)!.Invoke(obj, args);

    private static T Get<T>(object obj, string name) => (T)obj.GetType().GetField(name, Flags)!.GetValue(obj)!;

    /// <summary>
    /// Prepares the logic by the steps that PrepareProcessing takes after the registration check.
    /// </summary>
    private CoreLogic Prepare()
    {
        config.GeneralOptions.ReportDir = Path.Combine(dir, "Reports");
        AutoReportDirs appDirs = new();
        appDirs.Init(dir);
        CoreLogic logic = new(config, appDirs, new LogFile(LogFormat.Full, Path.Combine(dir, "test.log")));

        object?[] args = [config.ReportTypes[0], null];
        // CreateReportType fills args[1] through its out parameter, and the type is then
        // registered under "Test", the name the sample report uses.
        Assert.True((bool)Call(logic, "CreateReportType", args)!);
        Get<Dictionary<string, ReportType>>(logic, "reportTypes").Add("Test", (ReportType)args[1]!);
        // There is one TaskItem for the sample task, so tests read its flag as taskItems[0].
        Get<List<TaskItem>>(logic, "taskItems").Add(new TaskItem(config.Tasks[0]));
        Call(logic, "CreateReportDir");
        return logic;
    }

    /// <summary>
    /// Each run gets a fresh TaskItem and a new ConfigDataset.
    /// </summary>
    private void ExecuteTask(CoreLogic logic) =>
        Call(logic, "ExecuteTask", new TaskItem(config.Tasks[0]), Call(logic, "CreateReportContext", new ConfigDataset()));

    [Fact]
    public void StartServiceRefusesKeyAndStopLogsStop()
    {
        string exeDir = Path.GetDirectoryName(typeof(Manager).Assembly.Location)!;
        // The service runs from the test assembly's folder, so its working folders are created
        // there.
        foreach (string name in new[] { "Lang", "Log", "Lib", "Templates" })
            Directory.CreateDirectory(Path.Combine(exeDir, name));
        string logFileName = Path.Combine(exeDir, "Log", "ScadaAutoReport.log");
        // The old log is deleted so that the pattern sees only this run.
        File.Delete(logFileName);

        Manager manager = new();
        Assert.False(manager.StartService());
        manager.StopService();
        // In the pattern, (?s) lets "." span lines. The log must show the start, the registration
        // check, the impossibility message and the stop, in that order.
        Assert.Matches(@"(?s)Auto Report [\d.]+ started.*Start processing logic.*Check ScadaAutoReport registration: " +
            ".*Normal program execution is impossible.*Auto Report is stopped", File.ReadAllText(logFileName));
    }

    // The report time zone: the server's own, and one whose date changes at another moment.
    [Theory]
    [InlineData("")]
    [InlineData("Asia/Tokyo")]
    public void TaskRunWritesPacksAndMailsReport(string timeZoneId)
    {
        CoreLogic logic = Prepare();
        Call(logic, "SetReportTimeZone", timeZoneId);
        ExecuteTask(logic);

        // Reports are stored under ReportDir, then the task name, then the local date of the run.
        string subdir = Path.Combine(dir, "Reports", "Daily", DateTime.Now.ToString("yyyy-MM-dd"));
        string arcFileName = Assert.Single(Directory.GetFiles(subdir));
        Assert.EndsWith(".zip", arcFileName);
        using ZipArchive archive = ZipFile.OpenRead(arcFileName);
        ZipArchiveEntry entry = Assert.Single(archive.Entries);
        Assert.Matches(@"^Rep_[\d-]+_[\d-]+\.html$", entry.Name);

        string[] content = new StreamReader(entry.Open()).ReadToEnd().Split(' ');
        DateTime startTime = DateTime.Parse(content[0], null, DateTimeStyles.RoundtripKind);
        Assert.Equal(DateTimeKind.Utc, startTime.Kind);
        TimeZoneInfo zone = Get<TimeZoneInfo>(logic, "reportTimeZone");
        // The expected start is yesterday's midnight in the report time zone, converted to UTC;
        // for Tokyo (UTC+9) that is 15:00 UTC on the day before the zone's yesterday.
        DateTime zoneToday = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone).Date;
        Assert.Equal(TimeZoneInfo.ConvertTimeToUtc(zoneToday.AddDays(-1), zone), startTime);
        // The Yesterday period spans exactly one day.
        Assert.Equal(startTime.AddDays(1), DateTime.Parse(content[1], null, DateTimeStyles.RoundtripKind));
        Assert.Equal("v", content[2]);

        TeleCommand command = Assert.Single(Get<ScadaClient>(logic, "scadaClient").SentCommands);
        Assert.Equal(102, command.CnlNum);
        // The mail goes out as one command on MailCnlNum 102. Its data is the recipient and the
        // subject joined by semicolons, two more semicolons, a newline and then the archive path.
        Assert.Equal("ops@example.com;Reports;;\n" + arcFileName, Encoding.UTF8.GetString(command.CmdData));
    }

    [Fact]
    public void FailedTableDownloadIsRepeatedByNextTask()
    {
        CoreLogic logic = Prepare();
        // The client reads tables from the temporary folder, where cnl.dat holds text that cannot
        // be parsed as a table.
        Get<ScadaClient>(logic, "scadaClient").DataDir = dir;
        File.WriteAllText(Path.Combine(dir, "cnl.dat"), "not a table");
        object?[] args = [null, DateTime.MinValue];

        Assert.False((bool)Call(logic, "RefreshConfigDatabase", args)!);
        // The second call fails too, so the failed download is tried again rather than remembered
        // as done, and the first argument is still null after both calls.
        Assert.False((bool)Call(logic, "RefreshConfigDatabase", args)!);
        Assert.Null(args[0]);
    }

    [Fact]
    public void PackingFailureKeepsReportFiles()
    {
        CoreLogic logic = Prepare();
        string reportFileName = Path.Combine(dir, "Rep.html");
        File.WriteAllText(reportFileName, "report");

        // One of the two listed files does not exist, so packing fails, and the report file that
        // does exist must still be there afterwards.
        Assert.False((bool)Call(logic, "PackReports",
            new List<string> { reportFileName, Path.Combine(dir, "Missing.html") }, Path.Combine(dir, "Reports.zip"))!);
        Assert.True(File.Exists(reportFileName));
    }

    [Theory]
    [InlineData("Missing", OutputFormat.Html, "Report type Missing not found")]
    [InlineData("Test", OutputFormat.Pdf, "Format Pdf not supported")]
    public void UnknownTypeOrUnsupportedFormatIsLoggedAndSkipped(string typeName, OutputFormat format, string error)
    {
        config.Tasks[0].Reports[0].TypeName = typeName;
        config.Tasks[0].Reports[0].Format = format;
        CoreLogic logic = Prepare();
        ExecuteTask(logic);

        // Each bad setting is logged under the report prefix with its reason on the next line, the
        // task then logs that no reports were generated, and no mail command is sent.
        Assert.Contains("Error generating report Rep:" + Environment.NewLine + error, LogText);
        Assert.Contains("Reports were not generated", LogText);
        Assert.Empty(Get<ScadaClient>(logic, "scadaClient").SentCommands);
    }

    [Theory]
    [InlineData(null, 1, true, false)]
    [InlineData("cmd=ExecTask\ntaskID=1\nstartTime=2024-01-01 00:00:00\nendTime=2024-01-02 00:00:00", 0, false, true)]
    [InlineData(null, 7, false, false)]
    public void CommandOnCommandChannelQueuesTask(string? cmdData, double cmdVal, bool flagSet, bool queued)
    {
        CoreLogic logic = Prepare();
        // Channel 101 is the sample's CmdCnlNum. The cases are: value 1 with no data raises the
        // task's flag; value 0 with ExecTask text naming task 1 and a period queues that task;
        // value 7 does neither.
        Get<ScadaClient>(logic, "scadaClient").Commands.Enqueue(
            new TeleCommand(101, cmdData == null ? [] : TeleCommand.StringToCmdData(cmdData), 0) { CmdVal = cmdVal });
        Call(logic, "ReceiveCommands");

        Assert.Equal(flagSet, Get<List<TaskItem>>(logic, "taskItems")[0].ExecFlag);
        Queue<TaskItem> taskQueue = Get<Queue<TaskItem>>(logic, "taskQueue");
        Assert.Equal(queued, taskQueue.TryPeek(out TaskItem? taskItem));
        // The invalid-command message appears exactly when neither the flag nor the queue was
        // used.
        Assert.Equal(!flagSet && !queued, LogText.Contains("Invalid command received"));

        if (queued)
        {
            Assert.True(taskItem!.ExecFlag);
            // Times read from the command text are marked as UTC and keep their written values.
            Assert.Equal(DateTimeKind.Utc, taskItem.Args!.StartTime.Kind);
            Assert.Equal(new DateTime(2024, 1, 1), taskItem.Args.StartTime);
            Assert.Equal(new DateTime(2024, 1, 2), taskItem.Args.EndTime);
        }
    }

    [Fact]
    public void RetentionDeletesOutdatedReportFolders()
    {
        CoreLogic logic = Prepare();
        string taskDir = Path.Combine(dir, "Reports", "Daily");
        string[] names = ["2024-02-13", "2024-02-14", "2024-03-01", "other"];
        foreach (string name in names)
            Directory.CreateDirectory(Path.Combine(taskDir, name));

        // Retention is 30 days: the cutoff is 2024-02-14, which is kept.
        Call(logic, "DeleteOutdatedReports", new DateTime(2024, 3, 15, 15, 0, 0, DateTimeKind.Utc));
        Assert.Equal(names[1..], Directory.GetDirectories(taskDir).Select(Path.GetFileName).Order());
    }
}
