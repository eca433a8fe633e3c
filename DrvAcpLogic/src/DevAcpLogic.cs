/*
 * Polls PLC variables over an ACP client and writes commands back to them. Every value travels as
 * an IPlcOpenType instance, created by reflection from types in an assembly that is loaded at run
 * time. The constructor loads that assembly and the line connection options. OnCommLineStart then
 * fills the shared config and builds the command lookup. InitDeviceTags, Session and
 * InitCommandMaps all read that config, so they see only what OnCommLineStart loaded. Session
 * reads each configured variable into its tag, and SendCommand resolves a command code to a
 * variable and writes the payload.
 */
using Scada.Comm.Drivers.DrvAcp.Common;
using Scada.Comm.Extensions;
using Scada.Data.Models;
using sinsegye.acpsharp;
using sinsegye.acpsharp.plcopen;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using static Scada.Comm.Drivers.DrvAcp.Common.ReadConfig;
using static Scada.Comm.Drivers.DrvAcp.Common.WriteConfig;
using Scada.Comm.Config;
using Scada.Comm.Devices;
using Scada.Lang;
using System;
using System.Collections.Generic;
using System.IO;

namespace Scada.Comm.Drivers.DrvAcp.Logic
{
    /// <summary>
    /// Device logic for one ACP device; tags come from the read configs, and commands come from
    /// both the write and the read configs.
    /// </summary>
    public class DevAcpLogic : Scada.Comm.Devices.DeviceLogic
    {
        /// <summary>
        /// Holds the ACP client; a null Client is treated as "not connected" before every read and
        /// write.
        /// </summary>
        private readonly AcpClientHelper _helper;
        /// <summary>
        /// Maps command codes, and the tag codes of read configs, to write settings; it stays null
        /// until InitCommandMaps runs and is the only map FindCommandConfig consults.
        /// </summary>
        private Dictionary<string, WriteConfig> cmdByCode;
        /// <summary>
        /// Filled with write configs whose CmdNum is positive, keeping the first entry for each
        /// number.
        /// </summary>
        private Dictionary<int, WriteConfig> cmdByNum;
        /// <summary>
        /// Device configuration, filled by OnCommLineStart and read by tag setup, polling and
        /// command mapping.
        /// </summary>
        AcpDeviceConfig config;


        #region 程序集
        /// <summary>
        /// 动态加载Acp程序集
        /// </summary>
        private readonly System.Reflection.Assembly _acpAssembly;

        #endregion
        public DevAcpLogic(ICommContext commContext, ILineContext lineContext, DeviceConfig deviceConfig) : base(commContext, lineContext, deviceConfig)
        {

            #region 加载动态库
            // The assembly is looked up in the "Drv" folder under the application base directory;
            // if it is absent _acpAssembly stays null, so no variable can be read or written.
            string dllPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Drv", "sinsegye.acpsharp.dll");
            if (!File.Exists(dllPath))
            {
                Console.WriteLine($"DLL 未找到: {dllPath}");
            }
            else
            {
                // Types are resolved later by full name through _acpAssembly.GetType in
                // CreateInstance and ConvertDataType.
                _acpAssembly = System.Reflection.Assembly.LoadFrom(dllPath);
            }
            #endregion
            var lineConfig = new AcpLineConfig();
            // Connection options come from the line-level config file, so all devices on one comm
            // line share them; a load failure is logged and the default options are used.
            if (!lineConfig.Load(Storage, AcpLineConfig.GetFileName(LineContext.CommLineNum), out string errMsg))
            {
                Log.WriteLine(errMsg);
            }
            config = new AcpDeviceConfig();
            // The client helper is built from the line-level connection options, so every device
            // on the line uses the same settings.
            _helper = new AcpClientHelper(lineConfig.ConnectionOptions);
            CanSendCommands = true;
            ConnectionRequired = false;
        }
        public override void Session()
        {
            try
            {


                // The base session runs first, before any variable is read.
                base.Session();
                foreach (var readConfig in config.ReadConfigs)
                {
                    // KnownTypes.Types maps a data type key to a pair: Item1 is the PLC type name
                    // in the ACP assembly and Item2 is the matching .NET type. If no instance can
                    // be created, the tag is left unchanged this session.
                    if (CreateInstance(KnownTypes.Types[readConfig.DataType].Item1, readConfig.IsArray, readConfig.DataLen, out IPlcOpenType plc, out string error))
                    {
                        // Without a connection or on a failed read the tag gets no value and
                        // status 0 instead of the value that the instance holds.
                        if (_helper.Client == null || !_helper.Client.ReadVar(readConfig.VarName, plc, out _))
                        {
                            DeviceData.Set(readConfig.TagCode, null, 0);
                            continue;
                        }
                        if (readConfig.IsArray)
                        {
                            var plcType = plc.GetType();
                            // Array elements are read from the non-public field
                            // "_oneDimensionalItems" of the filled instance, and each element's
                            // GetValue gives the plain value.
                            var fieldInfo = plcType.GetField("_oneDimensionalItems", BindingFlags.NonPublic | BindingFlags.Instance);

                            if (fieldInfo != null)
                            {
                                // 1. 获取元素类型与实际的 List<object>
                                var arrayType = KnownTypes.Types[readConfig.DataType].Item2;
                                var rawInternal = (IPlcOpenType[])fieldInfo.GetValue(plc);
                                var internalList = rawInternal.Select(f => f.GetValue()).ToList();
                                // Item2 is used as an array type sized to the element count. For
                                // example, three elements read with an int[] type produce an
                                // int[3] holding the three values in order.
                                var array = (Array)Activator.CreateInstance(arrayType, new object[] { internalList.Count });

                                for (int i = 0; i < internalList.Count; i++)
                                    array.SetValue(internalList[i], i);

                                // Status 1 marks a read value, as opposed to the 0 used on
                                // failure.
                                DeviceData.Set(readConfig.TagCode, array, 1);
                            }
                        }
                        else
                        {
                            DeviceData.Set(readConfig.TagCode, plc.GetValue(), 1);
                        }
                    }
                }
                // FinishRequest and then FinishSession close the polling cycle only when every
                // read completed without throwing.
                FinishRequest();
                FinishSession();
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so the caller still sees the failure.
                Log.WriteLine("ACP Session Error:{0}", ex);
                throw;
            }

        }
        /// <summary>
        /// Creates one group per read config, named by its display name, each holding the single
        /// tag for that config's tag code.
        /// </summary>
        public override void InitDeviceTags()
        {
            foreach (var readConfig in config.ReadConfigs)
            {
                TagGroup tagGroup = new TagGroup(readConfig.DisplayName);
                tagGroup.AddTag(readConfig.TagCode, readConfig.DisplayName);
                DeviceTags.AddGroup(tagGroup);
            }
        }
        public override void SendCommand(TeleCommand cmd)
        {
            // Base handling runs first, and FinishCommand at the end runs on every path, including
            // a missing connection and an invalid command.
            base.SendCommand(cmd);

            if (_helper.Client == null)
            {
                Log.WriteLine(Locale.IsRussian ? "\u041e\u0448\u0438\u0431\u043a\u0430: \u0441\u043e\u0435\u0434\u0438\u043d\u0435\u043d\u0438\u0435 \u0441 Acp-\u0441\u0435\u0440\u0432\u0435\u0440\u043e\u043c \u043d\u0435 \u0443\u0441\u0442\u0430\u043d\u043e\u0432\u043b\u0435\u043d\u043e" : "Error: connection with the Acp server is not established");
            }
            else
            {
                // A command is rejected when its code has no mapping or when its data type key is
                // not in KnownTypes.
                if (FindCommandConfig(cmd, out WriteConfig writeConfig) == false ||
                    !KnownTypes.Types.ContainsKey(writeConfig.DataType))
                {
                    Log.WriteLine(Lang.CommPhrases.InvalidCommand);
                }
                else
                {
                    string dt = writeConfig.DataType;
                    object data = null;
                    if (writeConfig.IsArray)
                    {
                        // Array payloads are taken as text, which ConvertDataType parses as JSON.
                        // Scalar payloads are converted straight to the .NET type in Item2.
                        data = cmd.Payload.ConvertToItem(typeof(string));
                    }
                    else
                    {
                        data = cmd.Payload.ConvertToItem(KnownTypes.Types[dt].Item2);
                    }


                    if (ConvertDataType(KnownTypes.Types[dt].Item1, data, writeConfig.IsArray, writeConfig.DataLen, out IPlcOpenType plc, out string error))
                    {
                        // A non-null write error is logged and nothing is retried.
                        _helper.Client.WriteVar(writeConfig.VarName, plc, out string writeError);
                        if (writeError != null)
                        {
                            Log.WriteLine(writeError);
                        }
                    }
                    else
                    {
                        Log.WriteLine("Acp WriteVar Error {0}:{1}", writeConfig.VarName, error);
                    }

                }
            }
            FinishCommand();
        }
        /// <summary>
        /// Looks commands up by CmdCode only, and fails when the maps have not been built or the
        /// code is empty.
        /// </summary>
        private bool FindCommandConfig(TeleCommand cmd, out WriteConfig writeConfig)
        {
            if (cmdByCode != null && !string.IsNullOrEmpty(cmd.CmdCode))
            {
                if (cmdByCode.TryGetValue(cmd.CmdCode, out writeConfig))
                    return true;
            }
            Log.WriteError("FindCommandConfig err");
            writeConfig = null;
            return false;
        }
        /// <summary>
        /// Wraps val in a new instance of the named PLC type, ready for WriteVar; on failure it
        /// returns false with a message in error.
        /// </summary>
        private bool ConvertDataType(string plcdataType, object val, bool isArray, int length, out IPlcOpenType plcOpenType, out string error)
        {
            plcOpenType = null;
            error = null;
            if (string.IsNullOrEmpty(plcdataType))
            {
                error = Lang.CommPhrases.InvalidCommand;
                return false;
            }
            var type = _acpAssembly?.GetType(plcdataType);

            if (type == null)
            {
                error = $"dataType {plcdataType} 不支持";
                return false;
            }

            try
            {

                if (typeof(IPlcOpenType).IsAssignableFrom(type))
                {
                    object instance;

                    if (isArray)
                    {
                        // Array instances are built with the same constructor arguments that
                        // CreateInstance uses for reading.
                        instance = Activator.CreateInstance(type, new object[] { 1600, length });
                        // The first KnownTypes entry whose Item1 matches gives the .NET array type
                        // for deserializing the JSON text, for example "[1,2,3]".
                        var arrayType = KnownTypes.Types.Where(s => s.Value.Item1 == plcdataType).First().Value.Item2;
                        var arrayVal = (Array)System.Text.Json.JsonSerializer.Deserialize(val.ToString(), arrayType);

                        Type elementType = arrayVal.GetType().GetElementType();
                        // The element's PLC type is found by reverse lookup: the first KnownTypes
                        // entry whose Item2 equals the element type.
                        var elementPlcTypeName = KnownTypes.Types.Where(s => s.Value.Item2 == elementType).First().Value.Item1;
                        var elementPlcType = _acpAssembly.GetType(elementPlcTypeName);
                        IPlcOpenType[] plcArray = (IPlcOpenType[])Array.CreateInstance(elementPlcType, length);
                        // Exactly length elements are built. For example, with length 4 and JSON
                        // [5,6], elements 0 and 1 get 5 and 6, while 2 and 3 stay freshly
                        // constructed; JSON values beyond length are dropped.
                        for (int i = 0; i < length; i++)
                        {
                            IPlcOpenType plcElement = Activator.CreateInstance(elementPlcType) as IPlcOpenType;
                            if (i < arrayVal.Length)
                            {
                                plcElement.WriteValue(arrayVal.GetValue(i));
                            }
                            plcArray[i] = plcElement;
                        }
                        // The filled element array becomes the value of the array instance.
                        plcOpenType = instance as IPlcOpenType;
                        plcOpenType?.WriteValue(plcArray);
                    }
                    else
                    {
                        instance = Activator.CreateInstance(type);
                        plcOpenType = instance as IPlcOpenType;
                        plcOpenType?.WriteValue(val);
                    }
                    return plcOpenType != null;
                }
                else
                {
                    error = $"类型 {plcdataType} 不是 IPlcOpenType，无法包装";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from JSON parsing, reflection or WriteValue is turned into an
                // error message and a false result.
                error = $"创建实例时发生错误: {ex.Message}";
                return false;
            }
        }
        /// <summary>
        /// Builds an empty instance of the named PLC type for ReadVar to fill, using the same
        /// constructor shapes as ConvertDataType.
        /// </summary>
        private bool CreateInstance(string plcdataType, bool isArray, int length, out IPlcOpenType plc, out string error)
        {
            plc = null;
            error = null;
            var dataType = _acpAssembly?.GetType(plcdataType);
            if (dataType == null)
            {
                error = $"dataType {plcdataType} is null";
                return false;
            }
            object instance;
            if (isArray)
            {
                instance = Activator.CreateInstance(dataType, new object[] { 1600, length });
            }
            else
            {
                instance = Activator.CreateInstance(dataType);
            }

            if (instance is IPlcOpenType)
            {
                plc = instance as IPlcOpenType;
                return true;
            }
            else
            {
                error = $"dataType {plcdataType} not IPlcOpenType类型";
                return false;
            }
        }
        /// <summary>
        /// For duplicates, the first entry wins. Write configs are added before read configs, so a
        /// read tag code that matches an existing command code keeps the write config. Otherwise
        /// the read variable becomes writable under its tag code, with its type, length and
        /// variable name copied.
        /// </summary>
        private void InitCommandMaps()
        {
            cmdByCode = new Dictionary<string, WriteConfig>();
            cmdByNum = new Dictionary<int, WriteConfig>();
            foreach (var writeConfig in config.WriteConfig)
            {
                if (writeConfig.CmdNum > 0 && !cmdByNum.ContainsKey(writeConfig.CmdNum))
                {
                    cmdByNum.Add(writeConfig.CmdNum, writeConfig);
                }

                if (!string.IsNullOrEmpty(writeConfig.CmdCode) && (!cmdByCode.ContainsKey(writeConfig.CmdCode)))
                {
                    cmdByCode.Add(writeConfig.CmdCode, writeConfig);
                }
            }
            foreach (var readConfig in config.ReadConfigs)
            {
                if (!string.IsNullOrEmpty(readConfig.TagCode) && (!cmdByCode.ContainsKey(readConfig.TagCode)))
                {
                    cmdByCode.Add(readConfig.TagCode, new WriteConfig
                    {
                        Id = readConfig.Id,
                        DisplayName = readConfig.DisplayName,
                        CmdCode = readConfig.TagCode,
                        DataType = readConfig.DataType,
                        IsArray = readConfig.IsArray,
                        DataLen = readConfig.DataLen,
                        VarName = readConfig.VarName
                    });
                }
            }
        }
        /// <summary>
        /// Runs when the comm line starts; the command maps built here are what SendCommand depends
        /// on.
        /// </summary>
        public override void OnCommLineStart()
        {
            // Command maps are built only if the device config loads; otherwise the error is
            // logged, cmdByCode stays null and every command is reported as invalid.
            if (config.Load(Storage, AcpDeviceConfig.GetFileName(DeviceNum), out string errMsg))
            {
                InitCommandMaps();
            }
            else
            {
                Log.WriteLine(errMsg);
            }
        }
    }
}
