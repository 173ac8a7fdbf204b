/*
 * Drives a relay board over a serial line at 2400 baud, 8 data bits, no parity and one stop bit.
 * VellemanPort opens the line when it is constructed. Each command becomes a five-byte frame with
 * a checksum, and the frame is written repeatCount times in a single write. RelayBoard owns one
 * VellemanPort and creates its list of eight relays the first time the list is asked for. Every
 * relay in that list sends through the board's port. Dispose closes the port, and both finalizers
 * call Dispose.
 */
using System;
using System.IO.Ports;

namespace dorraNo.IO.Velleman {
    public enum VellemanCommands : byte {
        SetRelay = 0x53,
        ClearRelay = 0x43,
        ToggleRelay = 0x54,
        MomentaryRelay = 0x50,
        SetMask = 0x42,
        EmergencyStop = 0x45
    }
    internal class VellemanPort : IDisposable {
        const byte StartTx = 0x0d;
        SerialPort commPort;
        /// <summary>
        /// A number is turned into a port name, so 3 opens "COM3".
        /// </summary>
        public VellemanPort(int port) : this("COM" + port.ToString()) { }
        int repeatCount = 5;
        public VellemanPort(string port) {
            commPort = new SerialPort(port, 2400, Parity.None, 8, StopBits.One);
            // If opening fails, the exception escapes the constructor and no object is returned.
            commPort.Open();
        }
        /// <summary>
        /// Send a command encoded as described in the Velleman manual.
        /// Generate the checksum and repeat the command to make sure the board hears it.
        /// 
        /// Command format:
        /// 
        /// StartTx,Address,Command,Parameter,Checksum
        /// 
        /// These are all single byte commands.
        /// </summary>
        public void SendCommand(byte address, VellemanCommands command, byte parameter) {
            byte[] cmd = new byte[] { StartTx, address, (byte)command, parameter, 0 };
            // The checksum is the two's complement of the low byte of the first four bytes' sum,
            // so all five bytes add to 0 mod 256. For example, address 1 with SetRelay on relay 1
            // sums 0x0d+0x01+0x53+0x31 = 0x92; ~0x92 gives 0x6D, plus 1 gives 0x6E. A sum of 0
            // gives 256, which the cast turns back into 0.
            cmd[cmd.Length - 1] = (byte)((~(byte)(cmd[0] + cmd[1] + cmd[2] + cmd[3]) & 0xff) + 1);

            // With repeatCount 5, five copies of the 5-byte frame make 25 bytes, sent back to
            // back.
            byte[] txmit = new byte[cmd.Length * repeatCount];
            for (int i = 0; i < repeatCount; i++) {
                cmd.CopyTo(txmit, i * cmd.Length);
            }
            commPort.Write(txmit, 0, txmit.Length);
        }
        public void SendRelayCommand(byte address, VellemanCommands command, byte relay) {
            // The relay number is offset by 0x30, so relay 1 goes out as 0x31, the ASCII digit
            // '1'.
            SendCommand(address, command, (byte)(0x30 + relay));
        }
        public void Dispose() {
            if (commPort != null) {
                commPort.Close();
                commPort = null;
            }
        }
        ~VellemanPort() {
            Dispose();
        }
    }
    public class RelayBoard : IController, IDisposable {
        VellemanPort port;
        byte address;
        Relays relays;
        public RelayBoard(int port, byte address) : this(new VellemanPort(port), address) { }
        public RelayBoard(string port, byte address) : this(new VellemanPort(port), address) { }
        internal RelayBoard(VellemanPort port, byte address) {
            if (port == null)
                throw new ArgumentNullException("port");
            this.port = port;
            this.address = address;
        }
        string IController.ID { get { return address.ToString(); } }
        string IController.Name { get { return "Relay board on address " + address.ToString(); } }
        IDevices IController.Devices { get { return Relays; } }
        public Relays Relays {
            get {
                // The list is built once with 8 relays, and the same instances are returned
                // afterwards, so their recorded states persist between calls.
                if (relays == null)
                    relays = new Relays(port, address, 8);
                return relays;
            }
        }
        public void EmergencyStop() {
            port.SendCommand(address, VellemanCommands.EmergencyStop, 0);
        }
        public void Dispose() {
            // Setting port to null makes a second Dispose do nothing.
            if (port != null) {
                port.Dispose();
                port = null;
            }
        }
        ~RelayBoard() {
            Dispose();
        }
    }
}
