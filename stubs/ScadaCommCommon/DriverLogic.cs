// Stand-in for the Communicator's driver SDK: the base classes of a driver and of its devices.
using Scada.Comm.Config;
using Scada.Comm.Devices;
using Scada.Data.Models;
using Scada.Log;
using Scada.Storages;

namespace Scada.Comm.Drivers
{
    /// <summary>
    /// Represents the base class of a driver, which creates the logic of its devices.
    /// </summary>
    public abstract class DriverLogic
    {
        protected DriverLogic(ICommContext commContext)
        {
            CommContext = commContext ?? throw new ArgumentNullException(nameof(commContext));
        }

        public ICommContext CommContext { get; }

        public abstract string Code { get; }

        public abstract DeviceLogic CreateDevice(ILineContext lineContext, DeviceConfig deviceConfig);
    }
}

namespace Scada.Comm.Devices
{
    /// <summary>
    /// Represents the base class of a device's logic: it keeps the device tags and their values.
    /// </summary>
    public class DeviceLogic
    {
        public DeviceLogic(ICommContext commContext, ILineContext lineContext, DeviceConfig deviceConfig)
        {
            CommContext = commContext ?? throw new ArgumentNullException(nameof(commContext));
            LineContext = lineContext ?? throw new ArgumentNullException(nameof(lineContext));
            DeviceConfig = deviceConfig ?? throw new ArgumentNullException(nameof(deviceConfig));
        }

        public ICommContext CommContext { get; }
        public ILineContext LineContext { get; }
        public DeviceConfig DeviceConfig { get; }
        public int DeviceNum => DeviceConfig.DeviceNum;
        public IStorage Storage => CommContext.Storage;
        public ILog Log => LineContext.Log;
        public DeviceTags DeviceTags { get; } = new();
        public DeviceData DeviceData { get; } = new();
        public bool CanSendCommands { get; protected set; }
        public bool ConnectionRequired { get; protected set; }

        /// <summary>
        /// Gets the number of finished commands.
        /// </summary>
        public int CommandCount { get; private set; }

        public virtual void OnCommLineStart() { }
        public virtual void InitDeviceTags() { }
        public virtual void Session() { }
        public virtual void SendCommand(TeleCommand cmd) { }

        protected void FinishRequest() { }
        protected void FinishSession() { }
        protected void FinishCommand() => CommandCount++;
    }

    /// <summary>
    /// Represents a device tag.
    /// </summary>
    public class DeviceTag(string code, string name)
    {
        public string Code { get; } = code;
        public string Name { get; } = name;
    }

    /// <summary>
    /// Represents a named group of device tags.
    /// </summary>
    public class TagGroup(string name)
    {
        public string Name { get; } = name;
        public List<DeviceTag> DeviceTags { get; } = [];

        public DeviceTag AddTag(string code, string name)
        {
            DeviceTag deviceTag = new(code, name);
            DeviceTags.Add(deviceTag);
            return deviceTag;
        }
    }

    /// <summary>
    /// Represents the tag groups of a device.
    /// </summary>
    public class DeviceTags
    {
        public List<TagGroup> TagGroups { get; } = [];

        public void AddGroup(TagGroup tagGroup) => TagGroups.Add(tagGroup);
    }

    /// <summary>
    /// Represents the current values of the device tags by tag code.
    /// </summary>
    public class DeviceData
    {
        private readonly Dictionary<string, (object? Value, int Stat)> values = [];

        public void Set(string tagCode, object? value, int stat) => values[tagCode] = (value, stat);

        /// <summary>
        /// Gets the value and status of the tag; an unset tag has a null value and status 0.
        /// </summary>
        public (object? Value, int Stat) Get(string tagCode) => values.GetValueOrDefault(tagCode);
    }
}
