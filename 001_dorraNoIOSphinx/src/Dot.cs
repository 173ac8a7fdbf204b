/*
 * Dot stands for one point on a controller, holding a DotInfo loaded from the client or a database
 * row, and maps its ID to device behaviour for IDevice. Its category is the ID's second hex digit
 * (ID & 0xF0). ReadOnly, Type, isBoolean, ValueType and Values each switch on that category
 * separately, so a new category needs a case in all five. Reading Value gives a bool for boolean
 * categories and a DotStates otherwise. Setting Value or State sends the state to the client
 * through the parent's Client and then records it locally.
 */
using System;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using SphinxOPCClientXControl1;

namespace dorraNo.IO.Sphinx
{
    [ComVisible(true)]
    public class Dot : IDevice
    {
        /// <summary>
        /// Supplies Client, which only the State setter uses.
        /// </summary>
        private Sphinx parent;

        /// <summary>
        /// Supplies LineID and DPUID, which together with the dot ID address this dot in client
        /// calls and traces.
        /// </summary>
        private Controller controller;

        private DotInfo info;

        internal Dot(Sphinx parent, Controller controller, DotInfo info)
        {
            System.Diagnostics.Trace.WriteLine("Creating Dot from client");
            this.parent = parent;
            this.controller = controller;

            Load(info);
        }

        internal Dot(Sphinx parent, Controller controller, OleDbDataReader reader)
        {
            System.Diagnostics.Trace.WriteLine("Creating Dot from database");
            this.parent = parent;

            this.controller = controller;

            Load(reader);
        }

        internal void Load(DotInfo info)
        {
            System.Diagnostics.Trace.WriteLine("Loading Dot from client");

            // State is read before info is replaced so the old and new states can be compared;
            // only a difference is traced.
            DotStates oldState = State;

            this.info = info;

            if (oldState != State)
                System.Diagnostics.Trace.WriteLine("Dot " + controller.LineID + ", " + controller.DPUID + ", " + this.info.DotID + " has changed to " + ((byte) this.State));
        }

        internal void Load(OleDbDataReader reader)
        {
            System.Diagnostics.Trace.WriteLine("Loading Dot from database");

            info = new DotInfo();

            info.DotID = (int) reader["DotID"];
            info.DotName = (string) reader["DotName"];
            info.DotType = (int) reader["DotType"];
            info.DotState = (int) reader["DotST"];
        }

        public int ID
        {
            get
            {
                return info.DotID;
            }
        }

        string IDevice.ID
        {
            get
            {
                return ID.ToString();
            }
        }

        public string Name
        {
            get
            {
                return info.DotName;
            }
        }

        bool IDevice.ReadOnly
        {
            get
            {
                // ID & 0xF0 keeps bits 4 to 7. For example, ID 0x53 falls in case 0x50 and is
                // read-only, and ID 0x92 falls to the default and is also read-only.
                switch (ID & 0xF0)
                {
                    case 0x0: // ACS outside
                        return false;

                    case 0x40: // ACS output
                        return false;

                    case 0x50: // ACS input
                        return true;

                    case 0x60: // ACS lock
                        return false;

                    case 0x70: // ACS extender output
                        return false;

                    case 0x80: // ACS extender input
                        return false;

                    default: // Who knows?
                        return true;
                }
            }
        }

        DeviceType IDevice.Type
        {
            get
            {
                switch (ID & 0xF0)
                {
                    case 0x0: // ACS outside
                        return DeviceType.Lock;

                    case 0x40: // ACS output
                        // Within the 0x40 group, IDs 0x40 to 0x43 are relays and 0x44 to 0x4F are
                        // outputs.
                        if (ID <= 0x43)
                            return DeviceType.Relay;
                        else
                            return DeviceType.Output;

                    case 0x50: // ACS input
                        if (ID <= 0x53)
                            return DeviceType.Switch;
                        else
                            return DeviceType.Switch;

                    case 0x60: // ACS lock
                        return DeviceType.ReaderAction;

                    case 0x70: // ACS extender output
                        return DeviceType.Unknown;

                    case 0x80: // ACS extender input
                        return DeviceType.Unknown;

                    default: // Who knows?
                        return DeviceType.Unknown;
                }
            }
        }

        public DotTypes Type
        {
            get
            {
                return (DotTypes) info.DotType;
            }
        }

        /// <summary>
        /// Decides how Value converts. It returns true for exactly the categories where ValueType
        /// reports Boolean, and the two must be kept in step.
        /// </summary>
        private bool isBoolean()
        {
            switch (ID & 0xF0)
            {
                case 0x0: // ACS outside
                    return false;

                case 0x40: // ACS output
                case 0x50: // ACS input
                case 0x60: // ACS lock
                    return true;

                case 0x70: // ACS extender output
                case 0x80: // ACS extender input
                    return true;

                default: // Who knows?
                    return false;
            }
        }

        ValueType IDevice.ValueType
        {
            get
            {
                switch (ID & 0xF0)
                {
                    case 0x0: // ACS outside
                        return ValueType.Enumeration;

                    case 0x40: // ACS output
                    case 0x50: // ACS input
                    case 0x60: // ACS lock
                        return ValueType.Boolean;

                    case 0x70: // ACS extender output
                    case 0x80: // ACS extender input
                        return ValueType.Boolean;

                    default: // Who knows?
                        return ValueType.String;
                }
            }
        }

        public DotStates State
        {
            get
            {
                return (DotStates) info.DotState;
            }

            // The client is told first and info is updated afterwards, so if the client call
            // throws, the local state keeps its old value.
            set
            {
                System.Diagnostics.Trace.WriteLine("Setting dot " + controller.LineID + ", " + controller.DPUID + ", " + info.DotID + " to " + value);

                parent.Client.ChangeOneDotStatus(controller.LineID, controller.DPUID, info.DotID, (ushort) value, false);
                info.DotState = (byte) value;
            }
        }

        /// <summary>
        /// Goes through the Value setter, so both paths apply the same conversion.
        /// </summary>
        void IDevice.SetValue(Object newValue)
        {
            ((IDevice) this).Value = newValue;
        }

        Object IDevice.Value
        {
            get
            {
                // True only when DotState is 0x1 or 0x81; every other state reads as false.
                if (isBoolean())
                    return info.DotState == 0x1 || info.DotState == 0x81;
                else
                    return State;
            }

            set
            {
                Object convertedValue = value;

                // For boolean categories true becomes 1 and false becomes 0. Everything else goes
                // through ToString and Byte.Parse, so 2 or "2" gives state 2, a non-numeric string
                // throws FormatException, and a number outside 0 to 255 throws OverflowException.
                if (isBoolean() && convertedValue is Boolean)
                    convertedValue = ((Boolean) convertedValue) ? 0x1 : 0x0;

                State = (DotStates) Byte.Parse(convertedValue.ToString());
            }
        }

        public IDeviceValues Values
        {
            get
            {
                switch (ID & 0xF0)
                {
                    case 0x0: // ACS outside
                        // Seven numbered states, 0 to 6, which the Value setter accepts as
                        // numbers.
                        return new DeviceValues(new DeviceValue[] {
                            new DeviceValue(0, "Return to automatic"),
                            new DeviceValue(1, "Normal"),
                            new DeviceValue(2, "Deadlocked"),
                            new DeviceValue(3, "Unlocked"),
                            new DeviceValue(4, "Locked"),
                            new DeviceValue(5, "Requires PIN"),
                            new DeviceValue(6, "Anti pass back")});

                    case 0x40: // ACS output
                    case 0x50: // ACS input
                    case 0x60: // ACS lock
                        // "Return to automatic" is value 2 even though it is listed first; Closed
                        // is 0 and Open is 1.
                        return new DeviceValues(new DeviceValue[] {
                            new DeviceValue(2, "Return to automatic"),
                            new DeviceValue(0, "Closed"),
                            new DeviceValue(1, "Open")});

                    case 0x70: // ACS extender output
                    case 0x80: // ACS extender input
                        // These entries carry bools rather than numbers; setting true through
                        // Value stores state 1.
                        return new DeviceValues(new DeviceValue[] {
                            new DeviceValue(true, "Enabled"),
                            new DeviceValue(false, "Disabled")});

                    default: // Who knows?
                        // Any other category offers an empty list.
                        return new DeviceValues(new DeviceValue[] { });
                }
            }
        }
    }
}
