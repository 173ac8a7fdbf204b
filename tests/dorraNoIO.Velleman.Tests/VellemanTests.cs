/*
 * Tests the relay board driver against a socat pseudo-terminal pair. Each test gets its own
 * SerialLine, has the driver open the board end, and checks the bytes that reach the other end,
 * twenty-five at a time, alongside the driver's cached relay states. The same board is reached
 * three ways: through the _IODevice interface of COMInterface, through RelayBoard and Relay, and
 * through IController and IDevice.
 */
using System;
using ICIO;
using Xunit;
using static dorraNo.IO.Velleman.Tests.SerialLine;

namespace dorraNo.IO.Velleman.Tests
{
    public class VellemanTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test has its own socat pair and temp
        /// folder, and Dispose tears them down.
        /// </summary>
        readonly SerialLine line = new SerialLine();

        public void Dispose() => line.Dispose();

        [Fact]
        public void HostConnectsListsSwitchesAndDisconnects()
        {
            _IODevice device = new COMInterface();
            device.Connect(line.BoardEnd + ",1");
            // BoardEndOpen looks for the pty among this process's open descriptors, so this proves
            // the port was really opened, and the later check proves Disconnect closed it.
            Assert.True(line.BoardEndOpen);

            Assert.Equal(8, device.Ports);
            Assert.Equal("Relay 1", device.get_PortName(0));
            Assert.Equal("Relay 8", device.get_PortName(7));
            Assert.Equal(false, device.get_PortValue(0));

            device.set_PortValue(0, true);
            // Read waits at most five seconds for exactly 25 bytes, five copies of one five-byte
            // command, so any stray byte sent earlier would shift this comparison.
            Assert.Equal(FiveTimes(0x0D, 0x01, 0x53, 0x31, 0x6E), line.Read(25));
            Assert.Equal(true, device.get_PortValue(0));
            Assert.Equal(false, device.get_PortValue(1));

            device.set_PortValue(0, false);
            Assert.Equal(FiveTimes(0x0D, 0x01, 0x43, 0x31, 0x7E), line.Read(25));
            Assert.Equal(false, device.get_PortValue(0));

            device.Disconnect();
            Assert.False(line.BoardEndOpen);
        }

        [Theory]
        [InlineData(",1,2", "Invalid device string")]
        [InlineData(",256", "Value was either too large or too small")]
        public void ConnectRefusesBadDeviceStrings(string fields, string message)
        {
            var device = new COMInterface();
            // Throws demands exactly Exception, not a subclass; the cause travels as
            // InnerException, and a refused connect must leave no port open.
            var e = Assert.Throws<Exception>(() => device.Connect(line.BoardEnd + fields));
            Assert.StartsWith(message, e.Message);
            Assert.NotNull(e.InnerException);
            Assert.False(line.BoardEndOpen);
        }

        [Fact]
        public void ToggleFlipsTheCachedStateAndTouchKeepsIt()
        {
            using var board = new RelayBoard(line.BoardEnd, 2);
            // Relays are keyed by the strings "1" to "8", and key "3" has Index 2.
            Relay relay = board.Relays["3"] as Relay;

            relay.Toggle();
            Assert.Equal(FiveTimes(0x0D, 0x02, 0x54, 0x33, 0x6A), line.Read(25));
            Assert.True(relay.State);
            Assert.Equal(2, relay.Index);

            relay.Touch();
            Assert.Equal(FiveTimes(0x0D, 0x02, 0x50, 0x33, 0x6E), line.Read(25));
            Assert.True(relay.State);
        }

        [Fact]
        public void EmergencyStopSendsTheStopCommand()
        {
            using var board = new RelayBoard(line.BoardEnd, 255);
            board.EmergencyStop();
            Assert.Equal(FiveTimes(0x0D, 0xFF, 0x45, 0x00, 0xAF), line.Read(25));
        }

        [Fact]
        public void BoardIsAControllerOfOutputDevices()
        {
            using var board = new RelayBoard(line.BoardEnd, 7);
            IController controller = board;
            Assert.Equal("7", controller.ID);
            Assert.Equal("Relay board on address 7", controller.Name);
            Assert.Equal(8, controller.Devices.Count);
            Assert.Same(board.Relays, controller.Devices);
            Assert.Throws<IOItemNotFoundException>(() => controller.Devices["9"]);

            IDevice device = controller.Devices["8"];
            Assert.Equal("8", device.ID);

            // A non-bool value is refused with no bytes sent, or the 25 bytes read below would not
            // begin with the set command.
            Assert.Throws<ArgumentException>(() => device.SetValue(1));
            Assert.Throws<InvalidCastException>(() => device.Value = "on");
            Assert.Equal(false, device.Value);

            device.SetValue(true);
            Assert.Equal(FiveTimes(0x0D, 0x07, 0x53, 0x38, 0x61), line.Read(25));
            Assert.Equal(true, device.Value);
        }
    }
}
