/*
 * Exercises shared utilities: lenient JSON converters for doubles, arrays, booleans, enums and
 * local date-times, file and embedded-resource helpers, the temp-folder cleaner, the module type
 * loader, a concurrent set, table-to-map helpers, and the adapter that feeds
 * Microsoft.Extensions.Logging calls into the SCADA log. Read and Write register exactly one
 * converter per call, so each assertion shows that converter's behaviour alone. The tests pin edge
 * cases such as blank or unparsable input, duplicate keys, missing files and resources, and which
 * log levels pass the minimum level.
 */
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Scada.Data.Dto.DataQuery;
using Scada.Data.Entities;
using Scada.Data.Tables;
using Scada.Extension;
using Scada.Extension.Converters;
using Scada.Log;

namespace Scada.Tests;

public class CommonUtilTests
{
    /// <summary>
    /// Each call builds its own options holding just the given converter, so no converter affects
    /// another test.
    /// </summary>
    private static T Read<T>(string json, JsonConverter converter) =>
        JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { Converters = { converter } })!;

    private static string Write<T>(T value, JsonConverter converter) =>
        JsonSerializer.Serialize(value, new JsonSerializerOptions { Converters = { converter } });

    [Fact]
    public void DoubleNaNNullConverter_MapsNonFiniteValuesToNull()
    {
        // Reading maps JSON null to NaN, non-finite strings to infinities, numeric strings to
        // their value and unparsable strings to 0; writing turns non-finite values into null.
        var converter = new DoubleNaNNullConverter();
        Assert.True(double.IsNaN(Read<double>("null", converter)));
        Assert.Equal(double.NegativeInfinity, Read<double>("\"-infinity\"", converter));
        Assert.Equal(1.5, Read<double>("\"1.5\"", converter));
        Assert.Equal(0, Read<double>("\"abc\"", converter));
        Assert.Equal("null", Write(double.PositiveInfinity, converter));
        Assert.Equal("2.5", Write(2.5, converter));
    }

    /// <summary>
    /// All three forms give the same array: a JSON array, a string holding a JSON array, and a
    /// comma-separated string with spaces around the items.
    /// </summary>
    [Theory]
    [InlineData("[1,2,3]")]
    [InlineData("\"[1, 2, 3]\"")]
    [InlineData("\" 1, 2,3 \"")]
    public void FlexibleArrayJsonConverterFactory_ReadsArraysInEachForm(string json)
    {
        Assert.Equal([1, 2, 3], Read<int[]>(json, new FlexibleArrayJsonConverterFactory()));
    }

    [Fact]
    public void FlexibleArrayJsonConverterFactory_ReadsBlankAsEmptyAndRejectsOtherTokens()
    {
        // A whitespace-only string gives an empty array rather than an array with one blank item.
        Assert.Empty(Read<string[]>("\" \"", new FlexibleArrayJsonConverterFactory()));
        // Enum items in the comma form are matched by name regardless of case.
        Assert.Equal([Unit.Hour, Unit.Day], Read<Unit[]>("\"hour,DAY\"", new FlexibleArrayJsonConverterFactory()));
        // Tokens that are neither an array nor a string, such as true, throw JsonException.
        Assert.Throws<JsonException>(() => Read<int[]>("true", new FlexibleArrayJsonConverterFactory()));
        // Writing emits a plain JSON array, not the string form.
        Assert.Equal("[1,2,3]", Write(new[] { 1, 2, 3 }, new FlexibleArrayJsonConverterFactory()));
    }

    /// <summary>
    /// Strings are matched against yes and no words, including Chinese ones; 5 reads as true and -1
    /// as false, and both null and the empty string read as false.
    /// </summary>
    [Theory]
    [InlineData("\"yes\"", true)]
    [InlineData("\"否\"", false)]
    [InlineData("5", true)]
    [InlineData("-1", false)]
    [InlineData("null", false)]
    [InlineData("\"\"", false)]
    public void FlexibleBoolJsonConverter_ReadsLooseBooleans(string json, bool expected)
    {
        Assert.Equal(expected, Read<bool>(json, new FlexibleBoolJsonConverter()));
        // A string that matches no known word throws rather than defaulting to false.
        Assert.Throws<JsonException>(() => Read<bool>("\"maybe\"", new FlexibleBoolJsonConverter()));
    }

    /// <summary>
    /// Enums are read from names regardless of case and from numbers, either bare or quoted, so 1
    /// gives Recent and 2 gives All.
    /// </summary>
    [Theory]
    [InlineData("\"recent\"", QueryMode.Recent)]
    [InlineData("\"RANGE\"", QueryMode.Range)]
    [InlineData("2", QueryMode.All)]
    [InlineData("\"1\"", QueryMode.Recent)]
    public void FlexibleEnumJsonConverterFactory_ReadsMemberValuesNamesAndNumbers(string json, QueryMode expected)
    {
        var factory = new FlexibleEnumJsonConverterFactory();
        Assert.Equal(expected, Read<QueryMode>(json, factory));
        // A number with no enum member and an unknown name both throw.
        Assert.Throws<JsonException>(() => Read<QueryMode>("9", factory));
        Assert.Throws<JsonException>(() => Read<QueryMode>("\"later\"", factory));
        // Writing uses the member name as it is declared.
        Assert.Equal("\"Recent\"", Write(QueryMode.Recent, factory));
    }

    [Fact]
    public void LocalDateTimeConverter_WritesInTheZoneAndReadsItBackAsUtc()
    {
        // The zone is a fixed UTC+9, so 03:04:05 UTC is written as 12:04:05 local in a
        // space-separated format.
        var converter = new LocalDateTimeConverter(timeZoneId: "Asia/Tokyo");
        var time = new DateTime(2024, 1, 2, 3, 4, 5);
        Assert.Equal("\"2024-01-02 12:04:05\"", Write(DateTime.SpecifyKind(time, DateTimeKind.Utc), converter));
        // An Unspecified time is treated as UTC when writing, giving the same text.
        Assert.Equal("\"2024-01-02 12:04:05\"", Write(time, converter));

        // Reading reverses the shift, moving local text back nine hours and marking the result
        // Utc.
        DateTime read = Read<DateTime>("\"2024-01-02 12:04:05\"", converter);
        Assert.Equal(DateTime.SpecifyKind(time, DateTimeKind.Utc), read);
        Assert.Equal(DateTimeKind.Utc, read.Kind);
        // Blank text reads as default(DateTime) instead of throwing.
        Assert.Equal(default, Read<DateTime>("\" \"", converter));
    }

    [Fact]
    public void JsonFileHandler_SavesAndLoadsObjects()
    {
        // GetTempFileName creates the file, so the save overwrites an existing empty file.
        string fileName = Path.GetTempFileName();
        JsonFileHandler.SerializeToFile(new Dictionary<string, int> { ["a"] = 1 }, fileName);
        Assert.Equal(1, JsonFileHandler.DeserializeFromFile<Dictionary<string, int>>(fileName)["a"]);
        File.Delete(fileName);
        // Once the file is gone, loading throws FileNotFoundException rather than returning a
        // default.
        Assert.Throws<FileNotFoundException>(() => JsonFileHandler.DeserializeFromFile<object>(fileName));
    }

    [Fact]
    public void ResourceReader_ReadsEmbeddedResources()
    {
        Assembly assembly = typeof(CommonUtilTests).Assembly;
        // The short name Sample.json resolves for string and JSON reads. The byte-array read needs
        // the longer name and returns null for the short one.
        Assert.Contains("sample", ResourceReader.ReadEmbeddedResourceAsString("Sample.json", assembly));
        Assert.Equal("sample", ResourceReader.ReadEmbeddedResourceAsJson<Dictionary<string, string>>("Sample.json", assembly)!["Name"]);
        Assert.NotEmpty(ResourceReader.ReadEmbeddedResourceAsByteArray("Tests.Data.Sample.json", assembly));

        Assert.Null(ResourceReader.ReadEmbeddedResourceAsByteArray("Sample.json", assembly));
        // A missing resource is handled differently by each method: the JSON read gives null,
        // while the string read throws a plain Exception.
        Assert.Null(ResourceReader.ReadEmbeddedResourceAsJson<object>("Missing.json", assembly));
        Assert.Throws<Exception>(() => ResourceReader.ReadEmbeddedResourceAsString("Missing.json", assembly));
    }

    [Fact]
    public void DirectoryHelper_CreatesOrEmptiesTheFolder()
    {
        // The folder sits under the application base directory. The first call makes sure it
        // exists before a file and a subfolder are added.
        string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempClear");
        DirectoryHelper.CreateOrClearTempFolder("TempClear");
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "f.txt"), "x");

        // A second call on a non-empty folder removes both files and subdirectories but keeps the
        // folder itself.
        DirectoryHelper.CreateOrClearTempFolder("TempClear");

        Assert.True(Directory.Exists(dir));
        Assert.Empty(Directory.EnumerateFileSystemEntries(dir));
    }

    /// <summary>
    /// ModuleA is the only concrete implementation; the abstract base and the interface itself must
    /// not be reported.
    /// </summary>
    public interface IModule;
    public class ModuleA : IModule;
    public abstract class ModuleBase : IModule;

    [Fact]
    public void InterfaceModuleLoader_FindsConcreteImplementationsOnce()
    {
        var found = new List<Type>();
        // A missing directory is skipped without error. ModuleA, found both in the test assembly
        // file and in the app domain, must be reported once.
        InterfaceModuleLoader<IModule>.Create()
            .LoadModuleTypes(Path.Combine(AppContext.BaseDirectory, "missing"), "*.dll")
            .LoadModuleTypes(AppContext.BaseDirectory, "Scada.Tests.dll")
            .LoadFromAppDomain()
            .ForEach(found.Add);

        Assert.Equal([typeof(ModuleA)], found);
    }

    [Fact]
    public void ConcurrentHashSet_KeepsEachItemOnce()
    {
        // Add and Remove report whether the set changed, so a duplicate add and a second remove
        // both return false.
        var set = new ConcurrentHashSet<int>();
        Assert.True(set.IsEmpty);
        Assert.True(set.Add(1));
        Assert.False(set.Add(1));
        Assert.Equal([1], set);
        Assert.True(set.Remove(1));
        Assert.False(set.Remove(1));
        Assert.True(set.IsEmpty);
    }

    [Fact]
    public void MapExt_MapsTableRowsAndLooksUpKeys()
    {
        // The rows hold ID 1 twice, with names A then B, and ID 2 once.
        var table = new BaseTable<Role>("Role", "Roles");
        table.LoadFromBytes(Encoding.UTF8.GetBytes(
            "<ArrayOfRole><Role><ID>1</ID><Name>A</Name></Role><Role><ID>1</ID><Name>B</Name></Role>" +
            "<Role><ID>2</ID><Name>C</Name></Role></ArrayOfRole>"));

        // ToMapping keeps the first row for a duplicate key, and addDefault adds key -1 mapped to
        // an empty string.
        Assert.Equal(new Dictionary<int, string> { [1] = "A", [2] = "C", [-1] = "" },
            table.ToMapping(r => r.ID, r => r.Name, addDefault: true));

        ILookup<int, string> lookup = table.ToLookup(r => r.ID, r => r.Name);
        // Get on the lookup returns the value for a key, and null for a null or absent key.
        Assert.Equal("C", lookup.Get(2));
        Assert.Null(lookup.Get(null));
        Assert.Null(lookup.Get(5));
        // EmptyIfNull turns null into an empty string.
        Assert.Equal("", ((string)null!).EmptyIfNull());
    }

    /// <summary>
    /// Records each ILog call with a level prefix so the test can compare the exact text the
    /// provider sends. Debug adds the exception message after a space, leaving a trailing space
    /// when there is no exception.
    /// </summary>
    private class RecordingLog : LogStub, ILog
    {
        public readonly List<string> Lines = [];
        void ILog.Debug(string? text, Exception? ex) => Lines.Add($"DBG {text} {ex?.Message}");
        void ILog.WriteInfo(string text) => Lines.Add("INF " + text);
        void ILog.WriteWarning(string text) => Lines.Add("WRN " + text);
        void ILog.WriteError(string text) => Lines.Add("ERR " + text);
        void ILog.WriteError(Exception ex, string? text, params object[] args) => Lines.Add($"ERR {text} {ex.Message}");
    }

    [Fact]
    public void ScadaLoggerProvider_RoutesLevelsToTheLogWithCategoryPrefix()
    {
        var log = new RecordingLog();
        // The minimum level is Debug, so the Trace message is dropped.
        using var provider = new ScadaLoggerProvider(log, LogLevel.Debug);
        ILogger logger = provider.CreateLogger("Cat");
        var ex = new InvalidOperationException("boom");

        logger.LogTrace("hidden");
        logger.LogDebug("d");
        logger.LogInformation("i");
        logger.LogWarning(ex, "w");
        logger.LogCritical(ex, "c");
        logger.LogError("e");
        provider.CreateLogger("").LogInformation("plain");

        // The category appears in brackets, and an empty category gives no prefix. Warnings carry
        // the whole exception text after a bar inside the message, while Critical and Error both
        // go to WriteError, with the exception passed separately.
        Assert.Equal(["DBG [Cat] d ", "INF [Cat] i", $"WRN [Cat] w | {ex}", "ERR [Cat] c boom", "ERR [Cat] e", "INF plain"],
            log.Lines);
    }
}
