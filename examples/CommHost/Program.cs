// The short host: does the Communicator's part for one line with one device of the DrvAcp driver.
using CommHost;
using Scada.Comm;
using Scada.Comm.Config;
using Scada.Comm.Devices;
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Drivers.DrvAcp.Logic;
using Scada.Data.Models;
using Scada.Log;
using Scada.Storages;
using Scada.Transport;
using System.Runtime.CompilerServices;
using sinsegye.acpsharp;
using sinsegye.acpsharp.plcopen;

FolderStorage storage = new(AppContext.BaseDirectory);
HostContext context = new(storage);
LineContext lineContext = new(1, new ConsoleLog());
DrvAcpLogic driver = new(context);
DeviceLogic device = driver.CreateDevice(lineContext, new DeviceConfig { DeviceNum = 1 });
Console.WriteLine($"Driver {driver.Code}, device {device.DeviceNum}");
SetControllerVariables(storage);

device.OnCommLineStart();
device.InitDeviceTags();
device.Session();
PrintTags("Tags after the first session:");

SendCommand("SetSpeed", new Payload { Type = PayloadType.SignedInteger, Int32 = 1500 });
SendCommand("Setpoints", new Payload { Type = PayloadType.String, String = "[10, 20, 30, 40, 50]" });
Console.WriteLine($"Commands finished: {device.CommandCount}");

device.Session();
PrintTags("Tags after the commands and a second session:");

// The stand-in controller gets its variables, as its PLC program would set them. The device has
// loaded the controller library from Drv/ by now, so the host touches it only here.
[MethodImpl(MethodImplOptions.NoInlining)]
static void SetControllerVariables(IStorage storage)
{
    AcpLineConfig lineConfig = new();
    lineConfig.Load(storage, AcpLineConfig.GetFileName(1), out _);
    AcpClient plc = new();
    plc.Connect(lineConfig.ConnectionOptions.Host, lineConfig.ConnectionOptions.Port, out _);
    plc.WriteVar("MAIN.Speed", new DINT { Value = 1200 }, out _);
    plc.WriteVar("MAIN.Temperature", new REAL { Value = 21.5f }, out _);
    plc.WriteVar("MAIN.Running", new BOOL { Value = true }, out _);
    DINT_ARRAY setpoints = new(1600, 4);
    setpoints.WriteValue(new[] { 100, 200, 300, 400 });
    plc.WriteVar("MAIN.Setpoints", setpoints, out _);
}

void SendCommand(string cmdCode, Payload payload)
{
    Console.WriteLine($"Command {cmdCode}: {payload.AsDynamic()}");
    device.SendCommand(new TeleCommand { CmdCode = cmdCode, Payload = payload });
}

void PrintTags(string title)
{
    Console.WriteLine(title);

    foreach (TagGroup tagGroup in device.DeviceTags.TagGroups)
    {
        foreach (DeviceTag tag in tagGroup.DeviceTags)
        {
            (object? value, int stat) = device.DeviceData.Get(tag.Code);
            string text = value is Array array ? "[" + string.Join(", ", array.Cast<object>()) + "]" : $"{value}";
            Console.WriteLine($"  {tag.Code} = {text} (status {stat})");
        }
    }
}

/// <summary>
/// The Communicator's context: the storage over the program's folder.
/// </summary>
internal record HostContext(IStorage Storage) : ICommContext;

/// <summary>
/// The context of the communication line.
/// </summary>
internal record LineContext(int CommLineNum, ILog Log) : ILineContext;
