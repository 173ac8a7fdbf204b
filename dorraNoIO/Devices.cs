/*
 * Describes the devices under a controller: their kind, the kind of value each takes and the named
 * values each accepts. DevicesList is filled only through its protected Add, keeps devices in
 * insertion order and finds one by scanning IDs in turn. DeviceValues wraps an array of named
 * values and offers a shared on/off pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace dorraNo.IO
{
    public enum DeviceType
    {
        Unknown,
        Lock,
        Relay,
        Output,
        Switch,
        ReaderAction
    }

    /// <summary>
    /// The kind of value a device takes; inside dorraNo.IO.* this name hides System.ValueType.
    /// </summary>
    public enum ValueType
    {
        Boolean,
        Enumeration,
        String
    }

    public interface IDevice
    {
        string ID { get; }
        string Name { get; }
        DeviceType Type { get; }
        bool ReadOnly { get; }
        object Value { get; set; }
        void SetValue(object newValue);
        ValueType ValueType { get; }
        IDeviceValues Values { get; }
    }

    public interface IDevices
    {
        IDevice this[string id] { get; }
        int Count { get; }
        /// <summary>
        /// IDevices doesn't extend IEnumerable, yet this method is enough for foreach over it; each
        /// item comes back as object and is cast to the loop variable's type.
        /// </summary>
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// The values a device accepts, each with its name.
    /// </summary>
    public interface IDeviceValues : IEnumerable<DeviceValue>
    {
    }

    public class DeviceValue
    {
        public DeviceValue(object value, string name)
        {
            Value = value;
            Name = name;
        }

        public object Value { get; }
        public string Name { get; }
    }

    public class DeviceValues : IDeviceValues
    {
        private readonly DeviceValue[] values;

        public DeviceValues(DeviceValue[] values)
        {
            // The array is kept, not copied, so later changes to it show in enumeration.
            this.values = values;
        }

        /// <summary>
        /// The two values of an on/off device.
        /// </summary>
        public static DeviceValues Boolean { get; } = new DeviceValues(new DeviceValue[] {
            new DeviceValue(true, "On"),
            new DeviceValue(false, "Off")});

        public IEnumerator<DeviceValue> GetEnumerator()
        {
            // The cast selects the array's generic enumerator; the array's own GetEnumerator is
            // the non-generic one.
            return ((IEnumerable<DeviceValue>) values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }
    }

    /// <summary>
    /// Devices kept in the order they are added and found by their ID.
    /// </summary>
    public class DevicesList : IDevices, IEnumerable<IDevice>
    {
        private readonly List<IDevice> devices = new List<IDevice>();

        protected void Add(IDevice device)
        {
            devices.Add(device);
        }

        public IDevice this[string id]
        {
            get
            {
                foreach (IDevice device in devices)
                {
                    // The comparison is ordinal and case-sensitive; with duplicate IDs the device
                    // added first wins.
                    if (device.ID == id)
                        return device;
                }
                // A missing ID throws with the message "The device was not found." instead of
                // returning null.
                throw new IOItemNotFoundException("device");
            }
        }

        public int Count
        {
            get { return devices.Count; }
        }

        public IEnumerator<IDevice> GetEnumerator()
        {
            return devices.GetEnumerator();
        }

        /// <summary>
        /// Both non-generic forms, the one for IDevices and the one for IEnumerable, return the
        /// list's enumerator.
        /// </summary>
        IEnumerator IDevices.GetEnumerator()
        {
            return devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return devices.GetEnumerator();
        }
    }
}
