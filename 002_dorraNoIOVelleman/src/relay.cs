/*
 * Models each relay on a board as a device that keeps its on/off state only in memory and never
 * reads it back from the hardware. Setting State sends a set or clear command for that relay
 * through the shared port, then records the new value. Toggle also sends a command and then flips
 * the recorded value. Touch sends a momentary command and leaves the recorded value as it was.
 * Relays fills a device list with one Relay per number, all sharing one port and board address.
 */
using System;

namespace dorraNo.IO.Velleman {
    public class Relay : IDevice {
        VellemanPort port;
        byte address;
        byte relay;
        bool state;
        internal Relay(VellemanPort port, byte address, byte relay) {
            this.port = port;
            this.address = address;
            this.relay = relay;
        }
        /// <summary>
        /// Relay numbers start at 1, so Index is zero-based: relay 1 gives 0.
        /// </summary>
        public byte Index { get { return (byte)(relay - 1); } }
        string IDevice.ID { get { return relay.ToString(); } }
        string IDevice.Name { get { return "Relay " + relay.ToString(); } }
        DeviceType IDevice.Type { get { return DeviceType.Output; } }
        bool IDevice.ReadOnly { get { return false; } }
        void IDevice.SetValue(object newValue) {
            if (!(newValue is bool))
                throw new ArgumentException();
            State = (bool)newValue;
        }
        object IDevice.Value {
            get { return State; }
            set { State = (bool)value; }
        }
        public bool State {
            get { return state; }
            // The command goes out before the field is updated, so if sending throws, the recorded
            // state keeps its old value.
            set {
                port.SendRelayCommand(address, value ? VellemanCommands.SetRelay : VellemanCommands.ClearRelay, relay);
                state = value;
            }
        }
        public void Toggle() {
            port.SendRelayCommand(address, VellemanCommands.ToggleRelay, relay);
            state = !state;
        }
        public void Touch() {
            port.SendRelayCommand(address, VellemanCommands.MomentaryRelay, relay);
        }
        ValueType IDevice.ValueType { get { return ValueType.Boolean; } }
        IDeviceValues IDevice.Values { get { return DeviceValues.Boolean; } }
    }
    public class Relays : DevicesList {
        internal Relays(VellemanPort port, byte address, byte count) {
            // Numbers run from 1 to count, and count 0 leaves the list empty.
            for (byte i = 1; i <= count; i++)
                Add(new Relay(port, address, i));
        }
    }
}
