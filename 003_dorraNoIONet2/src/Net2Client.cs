/*
 * Wraps a Paxton Net2 OemClient connected to a remoting host and exposes operator login checks,
 * door listing and control, event queries and live door notifications. Live notifications flow
 * only after MonitorAllDoors subscribes to the client's access and status events and registers
 * each door address. The private handlers then re-raise those events from this class, with the
 * event fields unpacked and the raw status cast to DoorStatusFlags. Every call goes through the
 * single client field, which Dispose releases and clears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Paxton.Net2.OemClientLibrary;

namespace dorraNo.IO.Net2
{
    /// <summary>
    /// Bit values that combine in one status number; for example 0x2 | 0x8 = 10 means the PSU is OK
    /// and the door contact is closed, with no other bit set.
    /// </summary>
    internal enum DoorStatusFlags
    {
        NoFlagSet = 0x0,
        IntruderAlarm = 0x1,
        PSUIsOK = 0x2,
        TamperStatusGood = 0x4,
        DoorContactClosed = 0x8,
        AlarmTripped = 0x10,
        DoorOpen = 0x20
    }

    internal class Net2Client : IDisposable
    {
        internal delegate void Net2AccessEventHandler(object sender, int eventId, DateTime eventTime, string eventTypeDescription, string eventSubDescription, int eventAddress, string eventUsername);

        internal delegate void Net2DoorStatusChangedEventHandler(object sender, int doorAddress, DoorStatusFlags doorStatus);

        private OemClient client;

        internal Net2Client(string remotingHost, int remotingPort)
        {
            client = new OemClient(remotingHost, remotingPort);
        }

        internal bool CheckConnection()
        {
            // A null operator list is taken as a failed connection.
            return client.GetListOfOperators() != null;
        }

        internal string ServerHostName => client.ServerHostName;

        /// <summary>
        /// Compares each operator name with userName using case-sensitive equality and tries the
        /// password against every matching key, so duplicate names are all tried. Returns false
        /// when no name matches or every attempt gives null.
        /// </summary>
        internal bool AuthenticateUser(string userName, string password)
        {
            var operators = client.GetListOfOperators();
            var users = operators.UsersDictionary();
            foreach (var user in users.Keys)
            {
                if (users[user] == userName)
                {
                    if (client.AuthenticateUser(user, password) != null)
                        return true;
                }
            }

            return false;
        }

        internal string LastErrorMessage => client.LastErrorMessage;

        internal event Net2AccessEventHandler Net2AccessEvent;

        internal event Net2DoorStatusChangedEventHandler Net2DoorStatusChangedEvent;

        /// <summary>
        /// Registers only the doors that ViewDoors returns at the time of the call, so doors added
        /// afterwards are not monitored.
        /// </summary>
        internal void MonitorAllDoors()
        {
            client.Net2AccessEvent += Client_Net2AccessEvent;
            client.Net2DoorStatusChangedEvent += Client_Net2DoorStatusChangedEvent;

            var doors = client.ViewDoors();

            foreach (var door in doors.DoorsList())
            {
                client.MonitorAcu(door.Address);
                client.MonitorAcuStatus(door.Address);
            }
        }

        private void Client_Net2AccessEvent(object sender, IEventView e)
        {
            Net2AccessEvent(this, e.EventId, e.EventDateTime, e.EventTypeDescription, e.EventSubDescription, e.Address,
                e.Username);
        }

        private void Client_Net2DoorStatusChangedEvent(object sender, IEventView e)
        {
            Net2DoorStatusChangedEvent(this, e.Address, (DoorStatusFlags)e.AcuStatus);

        }

        /// <summary>
        /// As an iterator, ViewDoors runs only when enumeration starts, and each new enumeration
        /// queries the server again.
        /// </summary>
        internal IEnumerable<Tuple<int, string, DoorStatusFlags>> GetDoors()
        {
            var doors = client.ViewDoors();

            foreach (var door in doors.DoorsList())
            {
                yield return new Tuple<int, string, DoorStatusFlags>(door.Address, door.Name, (DoorStatusFlags)door.StatusFlag);
            }
        }

        internal void OpenDoor(int serialNumber)
        {
            client.OpenDoor(serialNumber);
        }

        internal void CloseDoor(int serialNumber)
        {
            client.CloseDoor(serialNumber);
        }

        internal void ControlDoorEx(int serialNumber, byte relay, byte function, uint interval, byte ledFlash)
        {
            client.ControlDoorEx(serialNumber, relay, function, interval, ledFlash);
        }

        internal DataSet ViewEvents(string timeFilter, string orderBy)
        {
            var events = client.ViewEvents(Int32.MaxValue, timeFilter, orderBy);

            return events.EventsDataSource;
        }

        /// <summary>
        /// Clearing the field makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }
    }
}
