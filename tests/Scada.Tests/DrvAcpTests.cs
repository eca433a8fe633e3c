/*
 * Drives the ACP device driver end to end against a controller reached on localhost, using
 * in-memory storage that serves the line and device configuration files. StartDevice builds the
 * device from those files, seeds the controller variables Speed, Temp and Set with known values,
 * then starts the line and creates the tags, so every test begins from the same controller state.
 * The tests check that sessions copy variables into tags and that commands write values the next
 * session reads. They also cover how missing configuration, a missing client library, an
 * unreachable host and bad payloads are logged and counted.
 */
using Scada.Comm;
using Scada.Comm.Config;
using Scada.Comm.Devices;
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Drivers.DrvAcp.Logic;
using Scada.Comm.Drivers.DrvOpcUa.Logic;
using Scada.Comm.Lang;
using Scada.Data.Models;
using Scada.Log;
using Scada.Storages;
using Scada.Transport;
using sinsegye.acpsharp;
using sinsegye.acpsharp.plcopen;

namespace Scada.Tests;

public class DrvAcpTests : IDisposable
{
    /// <summary>
    /// Minimal contexts carry only what the driver reads here: storage for configuration, and the
    /// line number with its log.
    /// </summary>
    private record CommContext(IStorage Storage) : ICommContext;
    private record LineContext(int CommLineNum, ILog Log) : ILineContext;

    /// <summary>
    /// Answers existence checks and text reads from a dictionary keyed by path; the category
    /// argument is ignored.
    /// </summary>
    private class Storage(Dictionary<string, string> files) : IStorage
    {
        public ShortFileInfo GetFileInfo(DataCategory category, string path) => new() { Exists = files.ContainsKey(path) };
        public TextReader OpenText(DataCategory category, string path) => new StringReader(files[path]);
    }

    // "Temp" is both a read tag code and a write command code with another variable.
    private const string DeviceJson = """
        { "ReadConfigs": [
            { "TagCode": "Speed", "VarName": "Speed", "DataType": "DINT" },
            { "TagCode": "Temp", "VarName": "Temp", "DataType": "LREAL" },
            { "TagCode": "Set", "VarName": "Set", "DataType": "DINT[]", "IsArray": true, "DataLen": 3 } ],
          "WriteConfig": [
            { "CmdNum": 1, "CmdCode": "SetSpeed", "VarName": "Speed", "DataType": "DINT" },
            { "CmdNum": 2, "CmdCode": "Temp", "VarName": "TempSet", "DataType": "LREAL" } ] }
        """;

    private readonly string logFile = Path.GetTempFileName();
    /// <summary>
    /// A separate client on the same controller lets tests seed and inspect variables without going
    /// through the driver.
    /// </summary>
    private readonly AcpClient plc = new();

    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own log file, which is
    /// deleted here.
    /// </summary>
    public void Dispose() => File.Delete(logFile);

    private string LogText => File.ReadAllText(logFile);

    private DeviceLogic StartDevice(bool withDeviceConfig = true, string host = "localhost")
    {
        // The line file points the driver at the given host on a fixed port. Another host makes
        // the driver's connection fail, while this test's own client still uses localhost.
        Dictionary<string, string> files = new()
        {
            [AcpLineConfig.GetFileName(1)] = $$"""{ "ConnectionOptions": { "Host": "{{host}}", "Port": 48898 } }"""
        };

        // Without the device file, the driver has no read or write configuration.
        if (withDeviceConfig)
            files[AcpDeviceConfig.GetFileName(7)] = DeviceJson;

        DeviceLogic device = new DrvAcpLogic(new CommContext(new Storage(files))).CreateDevice(
            new LineContext(1, new LogFile(LogFormat.Simple, logFile)), new DeviceConfig { DeviceNum = 7 });
        // Seeding happens before the line starts, so sessions read known values: Speed 5, Temp 1.5
        // and Set [1, 2, 3].
        plc.Connect("localhost", 48898, out _);
        plc.WriteVar("Speed", new DINT { Value = 5 }, out _);
        plc.WriteVar("Temp", new LREAL { Value = 1.5 }, out _);
        DINT_ARRAY set = new(1600, 3);
        set.WriteValue(new[] { 1, 2, 3 });
        plc.WriteVar("Set", set, out _);
        // The line is started and the tags are created after seeding and before any session or
        // command.
        device.OnCommLineStart();
        device.InitDeviceTags();
        return device;
    }

    private static void Send(DeviceLogic device, string cmdCode, Payload payload) =>
        device.SendCommand(new TeleCommand { CmdCode = cmdCode, Payload = payload });

    /// <summary>
    /// String payloads carry JSON text, used both for array commands and for deliberately
    /// unparsable input.
    /// </summary>
    private static Payload Json(string json) => new() { Type = PayloadType.String, String = json };

    private int ReadSpeed()
    {
        DINT speed = new();
        plc.ReadVar("Speed", speed, out _);
        return speed.Value;
    }

    [Fact]
    public void Session_ReadsEachVariableIntoItsTag()
    {
        DeviceLogic device = StartDevice();
        device.Session();

        Assert.Equal(5, device.DeviceData.Get("Speed").Value);
        Assert.Equal(1.5, device.DeviceData.Get("Temp").Value);
        Assert.Equal(new[] { 1, 2, 3 }, (int[])device.DeviceData.Get("Set").Value!);
    }

    // 127.0.0.1 is a controller without the variables; remote-plc can't be reached.
    [Theory]
    [InlineData("127.0.0.1")]
    [InlineData("remote-plc")]
    public void Session_FailedRead_GivesTagNoValueAndStatus0(string host)
    {
        DeviceLogic device = StartDevice(host: host);
        device.Session();
        // A failed read leaves the tag with a null value and status 0.
        Assert.Equal((null, 0), device.DeviceData.Get("Speed"));
    }

    [Fact]
    public void MissingControllerLibrary_SessionAndCommandFinishWithError()
    {
        // The controller library is moved aside to simulate its absence and restored in finally,
        // so later tests still find it.
        string dllPath = Path.Combine(AppContext.BaseDirectory, "Drv", "sinsegye.acpsharp.dll");
        File.Move(dllPath, dllPath + ".off");
        try
        {
            DeviceLogic device = StartDevice();
            device.Session();
            Send(device, "SetSpeed", new Payload { Type = PayloadType.SignedInteger, Int32 = 42 });

            Assert.Equal((null, 0), device.DeviceData.Get("Speed"));
            // The command still counts as handled even though the write failed, and the controller
            // keeps the seeded 5.
            Assert.Contains("Acp WriteVar Error Speed", LogText);
            Assert.Equal(1, device.CommandCount);
            Assert.Equal(5, ReadSpeed());
        }
        finally
        {
            File.Move(dllPath + ".off", dllPath);
        }
    }

    /// <summary>
    /// A shorter array is padded with zeros, and a longer one is cut to the configured length of 3
    /// before writing.
    /// </summary>
    [Theory]
    [InlineData("[7]", new[] { 7, 0, 0 })]
    [InlineData("[7, 8, 9, 10]", new[] { 7, 8, 9 })]
    public void Commands_WriteValuesThatTheNextSessionReads(string json, int[] expected)
    {
        DeviceLogic device = StartDevice();
        // The commands run before the session, so the session reads back what they wrote.
        Send(device, "SetSpeed", new Payload { Type = PayloadType.SignedInteger, Int32 = 42 });
        Send(device, "Set", Json(json));
        device.Session();

        Assert.Equal(42, device.DeviceData.Get("Speed").Value);
        Assert.Equal(expected, (int[])device.DeviceData.Get("Set").Value!);
    }

    /// <summary>
    /// An unknown code logs the invalid-command phrase, unparsable JSON for the array logs a write
    /// error, and an unreachable host logs that no connection is established. CommandCount still
    /// rises to 1 in each case.
    /// </summary>
    [Theory]
    [InlineData("localhost", "Nope", null)]
    [InlineData("localhost", "Set", "Acp WriteVar Error Set")]
    [InlineData("remote-plc", "SetSpeed", "connection with the Acp server is not established")]
    public void FailedCommand_IsLoggedAndFinishes(string host, string cmdCode, string? expected)
    {
        DeviceLogic device = StartDevice(host: host);
        Send(device, cmdCode, Json("oops"));

        Assert.Contains(expected ?? CommPhrases.InvalidCommand, LogText);
        Assert.Equal(1, device.CommandCount);
    }

    [Fact]
    public void MissingDeviceConfig_LeavesEveryCommandInvalid()
    {
        DeviceLogic device = StartDevice(withDeviceConfig: false);
        Send(device, "SetSpeed", new Payload { Type = PayloadType.SignedInteger, Int32 = 42 });

        Assert.Contains(CommPhrases.InvalidCommand, LogText);
        // Without a device file, even a known command code is refused, and Speed keeps its seeded
        // value.
        Assert.Equal(5, ReadSpeed());
    }

    [Fact]
    public void WriteConfig_TakesPriorityOverReadTagCode()
    {
        // Temp is both a tag code and a command code. The command's variable, TempSet, is the one
        // written, and the Temp tag still reads the seeded 1.5.
        DeviceLogic device = StartDevice();
        Send(device, "Temp", new Payload { Type = PayloadType.FloatingPoint, Double = 2.5 });
        device.Session();

        LREAL tempSet = new();
        plc.ReadVar("TempSet", tempSet, out _);
        Assert.Equal(2.5, tempSet.Value);
        Assert.Equal(1.5, device.DeviceData.Get("Temp").Value);
    }

    [Fact]
    public void KnownTypes_ArrayHasOwnControllerType_ElementTypeOneScalar()
    {
        // No two entries share Item1.
        var types = KnownTypes.Types.Values;
        Assert.Equal(types.Count, types.Select(t => t.Item1).Distinct().Count());

        // Each array type must have exactly one entry whose type is its element type.
        foreach (var (_, type) in types.Where(t => t.Item2.IsArray))
            Assert.Single(types, t => t.Item2 == type.GetElementType());
    }

    [Theory]
    [InlineData(5, new[] { 1, 2, 3, 9, 9 })]
    [InlineData(2, new[] { 1, 2 })]
    [InlineData(-1, new int[0])]
    public void ArrayExt_AdjustArrayLength_PadsOrCuts(int length, int[] expected) =>
        Assert.Equal(expected, new[] { 1, 2, 3 }.AdjustArrayLength(length, 9));
}
