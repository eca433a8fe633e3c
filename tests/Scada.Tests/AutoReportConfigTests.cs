/*
 * Tests that the Auto Report configuration saves to XML and loads back unchanged. They also check
 * that cloning rebuilds the parent links of tasks, reports and report types, and that a missing or
 * malformed file makes Load fail. CreateConfig builds the sample configuration that the engine and
 * service tests share, so its numbers, names and schedule are what those tests assert against.
 */
using Scada.AutoReport.Config;
using Scada.Report;

namespace Scada.Tests;

/// <summary>
/// Tests in the same collection never run in parallel, which keeps the Auto Report test classes
/// from overlapping.
/// </summary>
[Collection("AutoReport")]
public class AutoReportConfigTests
{
    private static string TempFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

    /// <summary>
    /// Comparing saved text turns configuration equality into string equality of the XML.
    /// </summary>
    private static string SaveToText(AutoReportConfig config)
    {
        string fileName = TempFile();
        Assert.True(config.Save(fileName, out string errMsg), errMsg);
        return File.ReadAllText(fileName);
    }

    internal static AutoReportConfig CreateConfig()
    {
        AutoReportConfig config = new();
        config.GeneralOptions.Retention = 30;
        config.GeneralOptions.CmdCnlNum = 101;
        config.GeneralOptions.MailCnlNum = 102;
        config.ConnectionOptions.Host = "127.0.0.1";
        config.DbConnectionOptions.Database = "db";

        ReportTypeConfig reportType = new() { Name = "Test", BuilderClass = typeof(TestReportBuilder).FullName!,
            Assembly = typeof(TestReportBuilder).Assembly.Location };
        reportType.SupportedFormats.AddRange([OutputFormat.Html, OutputFormat.Csv]);
        reportType.CustomArgs["a"] = "1";
        config.ReportTypes.Add(reportType);

        TaskConfig task = new();
        task.TaskOptions.ID = 1;
        task.TaskOptions.Name = "Daily";
        task.TaskOptions.StartDate = StartDate.Yesterday;
        task.ScheduleOptions.Mode = ScheduleMode.DaysOfWeek;
        // DaysOfWeek is indexed by the DayOfWeek value, where Sunday is 0 and Monday is 1.
        task.ScheduleOptions.DaysOfWeek[(int)DayOfWeek.Monday] = true;
        // Days of month are filled in even though the mode is DaysOfWeek, so the engine tests can
        // switch modes and check both schedules.
        task.ScheduleOptions.DaysOfMonth.UnionWith([1, 2, 3, 15]);
        task.ScheduleOptions.Time = new TimeSpan(8, 30, 0);
        task.MailOptions.To = "ops@example.com";
        task.MailOptions.Subject = "Reports";
        // Parent points at the task's report list; the clone test checks that links of this kind
        // are rebuilt in the copy.
        task.Reports.Add(new ReportConfig { TypeName = "Test", Prefix = "Rep", Format = OutputFormat.Html,
            ArchiveCode = "Hour", Parent = task.Reports });
        task.Reports[0].CustomArgs["k"] = "v";
        config.Tasks.Add(task);
        return config;
    }

    [Fact]
    public void SavedConfigLoadsBackEqualAndCloneKeepsParentLinks()
    {
        AutoReportConfig config = CreateConfig();
        string fileName = TempFile();
        Assert.True(config.Save(fileName, out _));

        AutoReportConfig loaded = new();
        Assert.True(loaded.Load(fileName, out string errMsg), errMsg);
        // Saving the loaded configuration must reproduce the original text exactly, which shows
        // nothing is lost or reordered in the round trip.
        Assert.Equal(File.ReadAllText(fileName), SaveToText(loaded));
        TaskConfig task = loaded.Tasks[0];
        // Order() sorts the days because the set's enumeration order is not guaranteed.
        Assert.Equal(new[] { 1, 2, 3, 15 }, task.ScheduleOptions.DaysOfMonth.Order());
        Assert.True(task.ScheduleOptions.DaysOfWeek[(int)DayOfWeek.Monday]);
        Assert.Equal("v", task.Reports[0].CustomArgs["k"]);
        Assert.Equal(StartDate.Yesterday, task.TaskOptions.StartDate);

        AutoReportConfig clone = loaded.Clone();
        Assert.Equal(SaveToText(loaded), SaveToText(clone));
        TaskConfig cloneTask = clone.Tasks[0];
        // These checks confirm that the clone's children point at the clone's own collections and
        // not at the source's.
        Assert.Same(clone.Tasks, cloneTask.Parent);
        Assert.Same(cloneTask, cloneTask.Reports.Parent);
        Assert.Same(cloneTask.Reports, cloneTask.Reports[0].Parent);
        Assert.Same(clone.ReportTypes, clone.ReportTypes[0].Parent);
        Assert.NotSame(task, cloneTask);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("<ScadaAutoReportConfig><Tasks>")]
    [InlineData("<ScadaAutoReportConfig><ReportTypes><ReportType><SupportedFormats>Doc</SupportedFormats></ReportType></ReportTypes></ScadaAutoReportConfig>")]
    public void LoadOfMissingOrMalformedFileFails(string? content)
    {
        // A null content case writes no file; the other cases are truncated XML and a report type
        // with an output format that the load rejects.
        string fileName = TempFile();
        if (content != null)
            File.WriteAllText(fileName, content);

        AutoReportConfig config = CreateConfig();
        Assert.False(config.Load(fileName, out string errMsg));
        Assert.StartsWith("Error loading configuration:", errMsg);
        // A failed load leaves the configuration empty rather than keeping the values CreateConfig
        // set.
        Assert.Empty(config.Tasks);
    }
}
