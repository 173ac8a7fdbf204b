using System;
using System.Runtime.InteropServices;

using ICIO;
using VBA;

namespace dorraNo.IO.Velleman {
    [ComVisible(true)]
    public class COMInterface : IODevice, _IODevice {
        RelayBoard board;
        Relays ports;

        /// <summary>
        /// Connect to a Velleman Relay Board.
        /// 
        /// Parameters:
        ///     Port: COM port of the USB port that maps to the board's serial port
        ///     ID: address of the relay board
        /// </summary>
        /// <param name="deviceString">Port,ID</param>
        public void Connect(string deviceString) {
            try {
                string[] s = deviceString.Split(',');

                if (s.Length != 2)
                    throw new ArgumentException("Invalid device string for the Velleman relay board driver: (" + deviceString + ")");

                // The first field is used as the port name unchanged, and byte.Parse throws unless
                // the address is 0 to 255. A board already connected is let go first, so its port
                // can be opened again.
                Disconnect();
                board = new RelayBoard(s[0], byte.Parse(s[1]));

                ports = board.Relays;
            } catch (Exception e) {
                // Any failure surfaces as a plain Exception with the same message, and the cause
                // is kept as the inner exception.
                throw new Exception(e.Message, e);
            }
        }
        public void Disconnect() {
            if (board != null) {
                board.Dispose();
                board = null;
            }
        }

        public int Ports { get { return ports.Count; } }
        public IOPortDirection get_PortDirection(int index) { return IOPortDirection.Input | IOPortDirection.Output; }
        public string get_PortName(int index) { return GetDevice(index).Name; }
        public VbVarType get_PortType(int index) { return VbVarType.vbBoolean; }
        public object get_PortValue(int index) {
            // This returns the state cached from the last command sent, because the board is not
            // queried.
            return (bool)GetDevice(index).Value;
        }
        public void set_PortValue(int index, object value) {
            GetDevice(index).Value = value;
        }
        private IDevice GetDevice(int index) {
            // Port indexes start at 0 while relay IDs start at 1, so index 0 reaches relay "1".
            return ports[(index + 1).ToString()];
        }
    }
}
