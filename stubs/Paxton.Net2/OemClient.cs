// Stand-in for the door-controller server's client library, together with the server: a site
// held in memory (Net2Site) in this process. Nothing listens on a socket: a client finds the site
// by its port number, once the host's name resolves. Net2Site's members add operators and doors
// and stand for a card presented at a door; they are for the example and the tests.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Paxton.Net2.OemClientLibrary
{
    public interface IEventView
    {
        int EventId { get; }
        DateTime EventDateTime { get; }
        string EventTypeDescription { get; }
        string EventSubDescription { get; }
        int Address { get; }
        string Username { get; }
        int AcuStatus { get; }
    }

    public class OemClient : IDisposable
    {
        private readonly Net2Site site;
        private string operatorName;
        internal readonly HashSet<int> MonitoredAccess = new HashSet<int>();
        internal readonly HashSet<int> MonitoredStatus = new HashSet<int>();

        /// <summary>
        /// Finds the site held under the port number, once the host's name resolves.
        /// </summary>
        public OemClient(string host, int port)
        {
            ServerHostName = host;
            try
            {
                Dns.GetHostAddresses(host);
                site = Net2Site.At(port);
                if (site == null)
                    LastErrorMessage = "No server answers on " + host + ":" + port + ".";
                else
                    site.Add(this);
            }
            catch (SocketException e)
            {
                LastErrorMessage = "The host " + host + " could not be found: " + e.Message;
            }
        }

        public string ServerHostName { get; }

        public string LastErrorMessage { get; private set; } = String.Empty;

        public event EventHandler<IEventView> Net2AccessEvent;

        public event EventHandler<IEventView> Net2DoorStatusChangedEvent;

        /// <summary>
        /// The operators, or null when the server can't be reached.
        /// </summary>
        public OperatorList GetListOfOperators()
        {
            return site == null ? null : new OperatorList(site.Operators());
        }

        /// <summary>
        /// The operator's name once the password fits, else null.
        /// </summary>
        public string AuthenticateUser(int operatorId, string password)
        {
            operatorName = site?.Authenticate(operatorId, password);
            if (operatorName == null)
                LastErrorMessage = "The operator " + operatorId + " was refused.";
            return operatorName;
        }

        public DoorList ViewDoors()
        {
            return site == null ? null : new DoorList(site.Doors());
        }

        public void MonitorAcu(int address)
        {
            MonitoredAccess.Add(address);
        }

        public void MonitorAcuStatus(int address)
        {
            MonitoredStatus.Add(address);
        }

        public bool OpenDoor(int address)
        {
            return Control(address, true, "Door opened");
        }

        public bool CloseDoor(int address)
        {
            return Control(address, false, "Door closed");
        }

        /// <summary>
        /// Opens the door's relay for interval milliseconds, then closes it.
        /// </summary>
        public bool ControlDoorEx(int address, byte relay, byte function, uint interval, byte ledFlash)
        {
            if (!Control(address, true, "Door opened for " + interval + " ms (relay " + relay + ", function " + function + ", LED " + ledFlash + ")"))
                return false;
            string name = operatorName;
            new Timer(timer =>
            {
                site.Control(address, false, "Door closed after " + interval + " ms", name);
                ((Timer)timer).Dispose();
            }).Change(interval, Timeout.Infinite);
            return true;
        }

        private bool Control(int address, bool open, string description)
        {
            if (operatorName == null)
                LastErrorMessage = "No operator is authenticated.";
            else if (!site.Control(address, open, description, operatorName))
                LastErrorMessage = "There is no door at address " + address + ".";
            else
                return true;
            return false;
        }

        /// <summary>
        /// At most maxEvents of the event log that fit the filter, in the order given, as a
        /// DataSet of one table: EventId, EventDateTime, EventTypeDescription, EventSubDescription,
        /// Address, Username.
        /// </summary>
        public EventList ViewEvents(int maxEvents, string filter, string orderBy)
        {
            DataTable log = site.Log();
            DataTable events = log.Clone();
            foreach (DataRow row in log.Select(filter, orderBy).Take(maxEvents))
                events.ImportRow(row);
            var data = new DataSet();
            data.Tables.Add(events);
            return new EventList(data);
        }

        internal void Raise(IEventView e, bool statusChanged)
        {
            if (MonitoredAccess.Contains(e.Address))
                Net2AccessEvent?.Invoke(this, e);
            if (statusChanged && MonitoredStatus.Contains(e.Address))
                Net2DoorStatusChangedEvent?.Invoke(this, e);
        }

        public void Dispose()
        {
            site?.Remove(this);
        }
    }

    public class OperatorList
    {
        private readonly Dictionary<int, string> users;

        internal OperatorList(Dictionary<int, string> users)
        {
            this.users = users;
        }

        /// <summary>
        /// Operator ID to display name.
        /// </summary>
        public Dictionary<int, string> UsersDictionary()
        {
            return users;
        }
    }

    public class DoorView
    {
        internal DoorView(int address, string name, int statusFlag)
        {
            Address = address;
            Name = name;
            StatusFlag = statusFlag;
        }

        public int Address { get; }
        public string Name { get; }
        public int StatusFlag { get; }
    }

    public class DoorList
    {
        private readonly List<DoorView> doors;

        internal DoorList(List<DoorView> doors)
        {
            this.doors = doors;
        }

        public List<DoorView> DoorsList()
        {
            return doors;
        }
    }

    public class EventList
    {
        internal EventList(DataSet events)
        {
            EventsDataSource = events;
        }

        public DataSet EventsDataSource { get; }
    }

    internal class EventView : IEventView
    {
        public int EventId { get; set; }
        public DateTime EventDateTime { get; set; }
        public string EventTypeDescription { get; set; }
        public string EventSubDescription { get; set; }
        public int Address { get; set; }
        public string Username { get; set; }
        public int AcuStatus { get; set; }
    }

    /// <summary>
    /// A site: operators, doors with their status flags and an event log, found by its port number.
    /// </summary>
    public sealed class Net2Site : IDisposable
    {
        const int DoorContactClosed = 0x8;
        const int DoorOpen = 0x20;

        private static readonly Dictionary<int, Net2Site> sites = new Dictionary<int, Net2Site>();

        private readonly int port;
        private readonly Dictionary<int, (string Name, string Password)> operators = new Dictionary<int, (string, string)>();
        private readonly SortedDictionary<int, DoorView> doors = new SortedDictionary<int, DoorView>();
        private readonly List<EventView> log = new List<EventView>();
        private readonly List<OemClient> clients = new List<OemClient>();

        public Net2Site(int port)
        {
            this.port = port;
            lock (sites)
                sites.Add(port, this);
        }

        internal static Net2Site At(int port)
        {
            lock (sites)
                return sites.TryGetValue(port, out Net2Site site) ? site : null;
        }

        public void AddOperator(int id, string name, string password)
        {
            lock (this)
                operators.Add(id, (name, password));
        }

        public void AddDoor(int address, string name, int statusFlags)
        {
            lock (this)
                doors.Add(address, new DoorView(address, name, statusFlags));
        }

        /// <summary>
        /// A card presented at the door: access permitted to its holder.
        /// </summary>
        public void PresentCard(int address, string userName)
        {
            Record(address, "Access permitted", "Card presented", userName, false);
        }

        internal Dictionary<int, string> Operators()
        {
            lock (this)
                return operators.ToDictionary(o => o.Key, o => o.Value.Name);
        }

        internal string Authenticate(int id, string password)
        {
            lock (this)
                return operators.TryGetValue(id, out var o) && o.Password == password ? o.Name : null;
        }

        internal List<DoorView> Doors()
        {
            lock (this)
                return doors.Values.ToList();
        }

        /// <summary>
        /// Opens or closes a door: its flags say so, and the event is logged and raised.
        /// </summary>
        internal bool Control(int address, bool open, string description, string userName)
        {
            lock (this)
            {
                if (!doors.TryGetValue(address, out DoorView door))
                    return false;
                int flags = open ? (door.StatusFlag | DoorOpen) & ~DoorContactClosed : (door.StatusFlag & ~DoorOpen) | DoorContactClosed;
                doors[address] = new DoorView(address, door.Name, flags);
            }
            Record(address, description, "By operator " + userName, userName, true);
            return true;
        }

        private void Record(int address, string type, string subDescription, string userName, bool statusChanged)
        {
            EventView e;
            OemClient[] listening;
            lock (this)
            {
                e = new EventView
                {
                    EventId = log.Count + 1,
                    EventDateTime = DateTime.Now,
                    EventTypeDescription = type,
                    EventSubDescription = subDescription,
                    Address = address,
                    Username = userName,
                    AcuStatus = doors.TryGetValue(address, out DoorView door) ? door.StatusFlag : 0
                };
                log.Add(e);
                listening = clients.ToArray();
            }
            foreach (OemClient client in listening)
                client.Raise(e, statusChanged);
        }

        internal DataTable Log()
        {
            var table = new DataTable("Events");
            table.Columns.Add("EventId", typeof(int));
            table.Columns.Add("EventDateTime", typeof(DateTime));
            table.Columns.Add("EventTypeDescription", typeof(string));
            table.Columns.Add("EventSubDescription", typeof(string));
            table.Columns.Add("Address", typeof(int));
            table.Columns.Add("Username", typeof(string));
            lock (this)
            {
                foreach (EventView e in log)
                    table.Rows.Add(e.EventId, e.EventDateTime, e.EventTypeDescription, e.EventSubDescription, e.Address, e.Username);
            }
            return table;
        }

        internal void Add(OemClient client)
        {
            lock (this)
                clients.Add(client);
        }

        internal void Remove(OemClient client)
        {
            lock (this)
                clients.Remove(client);
        }

        public void Dispose()
        {
            lock (sites)
                sites.Remove(port);
        }
    }
}
