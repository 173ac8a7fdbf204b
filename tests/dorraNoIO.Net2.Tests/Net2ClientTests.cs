/*
 * Checks a Net2Client against a Net2Site served on a local port: the connection check, operator
 * login, the door list and its flags, live access and status events, door control and the event
 * log. Each test instance gets its own port and a site with three operators and two doors, door
 * 1002 starting alarmed. Dispose releases the client before the site.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Paxton.Net2.OemClientLibrary;
using Xunit;

namespace dorraNo.IO.Net2.Tests
{
    public class Net2ClientTests : IDisposable
    {
        /// <summary>
        /// Closed and Open differ only in the contact bit, DoorContactClosed against DoorOpen; the
        /// tests compare whole flag sets, so any extra bit that is reported fails them.
        /// </summary>
        const DoorStatusFlags Closed = DoorStatusFlags.PSUIsOK | DoorStatusFlags.TamperStatusGood | DoorStatusFlags.DoorContactClosed;
        const DoorStatusFlags Open = DoorStatusFlags.PSUIsOK | DoorStatusFlags.TamperStatusGood | DoorStatusFlags.DoorOpen;
        /// <summary>
        /// Interlocked.Increment on this shared counter gives each test instance a distinct port,
        /// the first being 18001, even when instances are built on several threads.
        /// </summary>
        static int lastPort = 18000;

        readonly int port = Interlocked.Increment(ref lastPort);
        readonly Net2Site site;
        readonly Net2Client client;

        public Net2ClientTests()
        {
            site = new Net2Site(port);
            site.AddOperator(1, "Reception", "first");
            site.AddOperator(2, "Reception", "second");
            site.AddOperator(3, "Engineer", "net2");
            site.AddDoor(1001, "Main door", (int)Closed);
            site.AddDoor(1002, "Goods in", (int)(Closed | DoorStatusFlags.IntruderAlarm | DoorStatusFlags.AlarmTripped));
            client = new Net2Client("localhost", port);
        }

        public void Dispose()
        {
            client.Dispose();
            site.Dispose();
        }

        [Fact]
        public void ChecksTheConnection()
        {
            Assert.True(client.CheckConnection());
            Assert.Equal("", client.LastErrorMessage);

            // The reserved .invalid domain never resolves, so the check fails on name lookup and
            // the message is expected to start with the host-not-found text.
            using var unknown = new Net2Client("no-such-host.invalid", port);
            Assert.False(unknown.CheckConnection());
            Assert.StartsWith("The host no-such-host.invalid could not be found", unknown.LastErrorMessage);
        }

        [Fact]
        public void AuthenticatesByDisplayNameWhicheverOperatorThePasswordFits()
        {
            // Two operators share the display name Reception, and the second one's password is
            // expected to succeed; a refusal names the operator's number, not the display name.
            Assert.True(client.AuthenticateUser("Reception", "second"));
            Assert.True(client.AuthenticateUser("Engineer", "net2"));
            Assert.False(client.AuthenticateUser("Engineer", "first"));
            Assert.Equal("The operator 3 was refused.", client.LastErrorMessage);
            Assert.False(client.AuthenticateUser("Nobody", "net2"));
        }

        [Fact]
        public void ListsTheDoorsWithTheirFlags()
        {
            var doors = client.GetDoors().ToList();
            Assert.Equal(new[] { (1001, "Main door"), (1002, "Goods in") }, doors.Select(d => (d.Item1, d.Item2)));
            DoorStatusFlags alarmed = doors[1].Item3;
            // Masking with a flag and getting that flag back shows its bit is set; door 1002 must
            // keep both alarm flags beside the closed-door flags.
            foreach (DoorStatusFlags flag in new[] { DoorStatusFlags.IntruderAlarm, DoorStatusFlags.PSUIsOK, DoorStatusFlags.TamperStatusGood, DoorStatusFlags.DoorContactClosed, DoorStatusFlags.AlarmTripped })
                Assert.Equal(flag, alarmed & flag);
            Assert.Equal(DoorStatusFlags.NoFlagSet, alarmed & DoorStatusFlags.DoorOpen);
        }

        [Fact]
        public void MonitoredDoorsRaiseAccessAndStatusEvents()
        {
            var access = new List<(int Id, string Type, string Sub, int Address, string User)>();
            var status = new List<(int Address, DoorStatusFlags Status)>();
            client.Net2AccessEvent += (sender, id, time, type, sub, address, user) => access.Add((id, type, sub, address, user));
            client.Net2DoorStatusChangedEvent += (sender, address, flags) => status.Add((address, flags));
            client.MonitorAllDoors();
            client.AuthenticateUser("Engineer", "net2");

            // The card presented at 1002 adds an access event but no status event, so the status
            // list holds only the two changes to 1001.
            client.OpenDoor(1001);
            site.PresentCard(1002, "Jane Smith");
            client.CloseDoor(1001);

            Assert.Equal(new[] { (1, "Door opened", "By operator Engineer", 1001, "Engineer"), (2, "Access permitted", "Card presented", 1002, "Jane Smith"), (3, "Door closed", "By operator Engineer", 1001, "Engineer") }, access);
            Assert.Equal(new[] { (1001, Open), (1001, Closed) }, status);
        }

        [Fact]
        public void OpensClosesAndPulsesDoors()
        {
            client.AuthenticateUser("Engineer", "net2");
            client.OpenDoor(1001);
            Assert.Equal(Open, client.GetDoors().First().Item3);
            client.CloseDoor(1001);
            Assert.Equal(Closed, client.GetDoors().First().Item3);

            // The test expects this call to open door 1001 at once and, by the end of the
            // one-second sleep, to have closed it again.
            client.ControlDoorEx(1001, 1, 1, 300, 0);
            Assert.Equal(Open, client.GetDoors().First().Item3);
            Thread.Sleep(1000);
            Assert.Equal(Closed, client.GetDoors().First().Item3);
        }

        [Fact]
        public void ViewsTheEventLogFilteredAndOrdered()
        {
            client.AuthenticateUser("Engineer", "net2");
            client.OpenDoor(1001);
            // Sleeping on both sides of since keeps event 1 strictly before it and event 2
            // strictly after it, whatever the clock's resolution.
            Thread.Sleep(50);
            DateTime since = DateTime.Now;
            Thread.Sleep(50);
            client.CloseDoor(1001);
            client.OpenDoor(1002);

            // The filter is a DataColumn expression with a #-delimited date; formatting with the
            // invariant culture keeps month before day on any machine. Events 2 and 3 pass and
            // come newest first.
            DataTable events = client.ViewEvents(string.Format(CultureInfo.InvariantCulture, "EventDateTime >= #{0:MM/dd/yyyy HH:mm:ss.fff}#", since), "EventId DESC").Tables[0];

            Assert.Equal(new[] { 3, 2 }, events.Rows.Cast<DataRow>().Select(r => (int)r["EventId"]));
            Assert.Equal(new object[] { "Door opened", 1002, "Engineer" }, new[] { events.Rows[0]["EventTypeDescription"], events.Rows[0]["Address"], events.Rows[0]["Username"] });
            // With no filter all three events come back, sorted by address and then by ID: 1001
            // for events 1 and 2, then 1002.
            Assert.Equal(new[] { 1001, 1001, 1002 }, client.ViewEvents("", "Address, EventId").Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["Address"]));
        }
    }
}
