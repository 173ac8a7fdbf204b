// Stand-in for the access-control system's client component together with its server. It works
// on the system's database through the OLE DB connection string it is given, packs records in
// the client's binary layouts, and raises the client's events to the sinks advised on it. The
// server is this process: what one connected client changes, every connected client hears of.
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace SphinxOPCClientXControl1
{
    public class SphinxOPCClientX : IConnectionPointContainer, IConnectionPoint
    {
        private static readonly List<SphinxOPCClientX> connectedClients = new List<SphinxOPCClientX>();

        private readonly Dictionary<int, ISphinxOPCClientXEvents> sinks = new Dictionary<int, ISphinxOPCClientXEvents>();
        private int lastCookie;
        private OleDbConnection database;
        private bool connected;

        public string DataBaseConnectionString { get; set; }
        public bool DataBaseConnected { get; private set; }
        public string OperatorName { get; set; }
        public string OperatorPassword { get; set; }
        public bool Logined { get; private set; }

        public string ServerName
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// Opens the database; DataBaseConnected tells whether that worked.
        /// </summary>
        public void DataBaseOpen()
        {
            try
            {
                database = new OleDbConnection(DataBaseConnectionString);
                database.Open();
                DataBaseConnected = true;
            }
            catch (Exception)
            {
                database = null;
                DataBaseConnected = false;
            }
        }

        public void DataBaseClose()
        {
            database.Close();
            database = null;
            DataBaseConnected = false;
        }

        /// <summary>
        /// Checks OperatorName and OperatorPassword against the operators in the database;
        /// Logined tells whether they fit.
        /// </summary>
        public void Login()
        {
            Logined = false;
            if (!DataBaseConnected)
                return;
            OleDbDataReader reader = Select("Select OperatorName From Access_Operator Where OperatorName=? And Password=?", OperatorName, OperatorPassword);
            Logined = reader.Read();
            reader.Close();
        }

        public void LogOut()
        {
            Logined = false;
        }

        public void Connect()
        {
            if (!Logined || connected)
                return;
            lock (connectedClients)
                connectedClients.Add(this);
            connected = true;
            Raise(sink => sink.OnConnected());
        }

        public bool Connected()
        {
            return connected;
        }

        public void Disconnect()
        {
            lock (connectedClients)
                connectedClients.Remove(this);
            connected = false;
            Raise(sink => sink.OnDisconnected());
        }

        /// <summary>
        /// Every controller, as an array of controller records (164 bytes each).
        /// </summary>
        public object GetControllers()
        {
            return Pack(Select("Select * From Access_Dpues Order By DPUID"), (record, row) =>
            {
                record.Write((int)row["LineID"]);
                record.Write((int)row["DPUID"]);
                record.Write((int)row["DoorCount"]);
                record.Write((int)row["DpuType"]);
                WriteText(record, (string)row["Model"], 20);
                WriteText(record, (string)row["Version"], 20);
                WriteText(record, (string)row["DPUName"], 50);
                WriteText(record, ServerName, 50);
                // Lift, time and interlock controller, temporary card and duress PIN flags, and
                // two reserved bytes.
                record.Write(new byte[7]);
                record.Write((byte)((bool)row["Connected"] ? 1 : 0));
            });
        }

        public int GetControllerCount()
        {
            return Count(Select("Select Count(*) From Access_Dpues"));
        }

        /// <summary>
        /// The dots of one controller, as an array of dot records (66 bytes each).
        /// </summary>
        public object GetControllerDots(int lineID, int dpuID)
        {
            return Pack(Select("Select * From Access_Dots Where LineID=? And DPUID=? Order By DotID", lineID, dpuID), (record, row) =>
            {
                record.Write((int)row["DotID"]);
                WriteText(record, (string)row["DotName"], 50);
                record.Write((int)row["DotType"]);
                record.Write((int)row["DotST"]);
                // Controlled by hand, and three reserved bytes.
                record.Write(new byte[4]);
            });
        }

        public int GetControllerDotCount(int lineID, int dpuID)
        {
            return Count(Select("Select Count(*) From Access_Dots Where LineID=? And DPUID=?", lineID, dpuID));
        }

        /// <summary>
        /// The people whose IDs lie from firstID to lastID, as an array of personnel records (100
        /// bytes each).
        /// </summary>
        public object GetUserInfos(int firstID, int lastID, bool deleted)
        {
            return Pack(Select("Select * From Access_Personnel Where PersonnelID Between ? And ? Order By PersonnelID", firstID, lastID), (record, row) =>
            {
                record.Write((int)row["PersonnelID"]);
                record.Write(0);
                WriteText(record, (string)row["LastName"], 20);
                WriteText(record, (string)row["FirstName"], 20);
                WriteText(record, (string)row["PersonnelCode"], 20);
                WriteText(record, String.Empty, 20);
                record.Write((int)row["CardNO"]);
                // PIN, deleted flag and three reserved bytes.
                record.Write(new byte[8]);
            });
        }

        /// <summary>
        /// Sets a dot's state, logs the hardware event that follows and tells every connected
        /// client: first that dot states changed, then the event.
        /// </summary>
        public void ChangeOneDotStatus(int lineID, int dpuID, int dotID, ushort state, bool byHand)
        {
            if (!connected)
                throw new InvalidOperationException("The client is not connected to the server.");
            OleDbDataReader dot = Select("Select DotType From Access_Dots Where LineID=? And DPUID=? And DotID=?", lineID, dpuID, dotID);
            if (!dot.Read())
            {
                dot.Close();
                throw new ArgumentException("There is no dot " + dotID + " on controller " + lineID + ", " + dpuID + ".");
            }
            int dotType = (int)dot["DotType"];
            dot.Close();

            Execute("Update Access_Dots Set DotST=? Where LineID=? And DPUID=? And DotID=?", (int)state, lineID, dpuID, dotID);

            // Door status changed for a door; else input active or inactive, relay opened or
            // closed, lock opened or closed, as the state's low bits say open (1) or not.
            bool open = (state & 0x7F) == 1;
            int code = dotType == 1 ? 86 : dotType == 2 ? (open ? 82 : 83) : dotType == 3 ? (open ? 84 : 85) : (open ? 22 : 23);
            DateTime time = DateTime.Now;
            Execute("Insert Into Access_TransEvent (EVTime, LineID, DPUID, DotID, EVCode) Values (?, ?, ?, ?, ?)", time, lineID, dpuID, dotID, code);

            byte[] record = EventRecord(time, lineID, dpuID, dotID, code, 0, 0);
            Broadcast(sink => sink.OnControllerDotStateChanged());
            Broadcast(sink => sink.OnHardwareEvents(record, 1));
        }

        /// <summary>
        /// A card presented at a door's reader: logs the card event and tells every connected
        /// client. A known card is a valid swipe, an unknown one invalid; at a door in anti-pass-back
        /// state a known card changes the holder's area and is logged and raised as an
        /// anti-pass-back event.
        /// </summary>
        public static void PresentCard(int lineID, int dpuID, int dotID, int cardNumber)
        {
            SphinxOPCClientX server;
            lock (connectedClients)
                server = connectedClients.FirstOrDefault() ?? throw new InvalidOperationException("No client is connected to the server.");

            OleDbDataReader person = server.Select("Select PersonnelID From Access_Personnel Where CardNO=?", cardNumber);
            int personnelID = person.Read() ? (int)person["PersonnelID"] : 0;
            person.Close();
            OleDbDataReader door = server.Select("Select DotST From Access_Dots Where LineID=? And DPUID=? And DotID=?", lineID, dpuID, dotID);
            bool antiPassBack = door.Read() && ((int)door["DotST"] & 0x7F) == 6;
            door.Close();

            antiPassBack &= personnelID != 0;
            // User area changed, valid card swiped or invalid card swiped.
            int code = antiPassBack ? 56 : personnelID != 0 ? 54 : 48;
            DateTime time = DateTime.Now;
            server.Execute("Insert Into " + (antiPassBack ? "Access_TransArea" : "Access_TransCard") + " (EVTime, LineID, DPUID, DotID, EVCode, CardNO, PersonnelID) Values (?, ?, ?, ?, ?, ?, ?)",
                time, lineID, dpuID, dotID, code, cardNumber.ToString(), personnelID);

            byte[] record = EventRecord(time, lineID, dpuID, dotID, code, cardNumber, personnelID);
            if (antiPassBack)
                Broadcast(sink => sink.OnAPBEvents(record, 1));
            else
                Broadcast(sink => sink.OnCardEvents(record, 1));
        }

        /// <summary>
        /// An event record (48 bytes): the time's parts, then the event's numbers.
        /// </summary>
        private static byte[] EventRecord(DateTime time, int lineID, int dpuID, int dotID, int code, int cardNumber, int personnelID)
        {
            var stream = new MemoryStream();
            var record = new BinaryWriter(stream);
            foreach (int part in new[] { time.Year, time.Month, (int)time.DayOfWeek, time.Day, time.Hour, time.Minute, time.Second, time.Millisecond })
                record.Write((short)part);
            // The last two are the areas entered and left.
            foreach (int number in new[] { lineID, dpuID, dotID, code, cardNumber, personnelID, 0, 0 })
                record.Write(number);
            return stream.ToArray();
        }

        /// <summary>
        /// Text in a fixed field: cut at the field's size, the rest filled with zeros.
        /// </summary>
        private static void WriteText(BinaryWriter record, string text, int size)
        {
            byte[] bytes = Encoding.Default.GetBytes(text);
            Array.Resize(ref bytes, size);
            record.Write(bytes);
        }

        private static byte[] Pack(OleDbDataReader rows, Action<BinaryWriter, OleDbDataReader> write)
        {
            var stream = new MemoryStream();
            var record = new BinaryWriter(stream);
            while (rows.Read())
                write(record, rows);
            rows.Close();
            return stream.ToArray();
        }

        private static int Count(OleDbDataReader reader)
        {
            reader.Read();
            int count = Convert.ToInt32(reader[0]);
            reader.Close();
            return count;
        }

        private OleDbCommand Command(string sql, object[] values)
        {
            var command = new OleDbCommand(sql, database);
            foreach (object value in values)
                command.Parameters.AddWithValue(String.Empty, value);
            return command;
        }

        private OleDbDataReader Select(string sql, params object[] values)
        {
            return Command(sql, values).ExecuteReader();
        }

        private void Execute(string sql, params object[] values)
        {
            Command(sql, values).ExecuteNonQuery();
        }

        private static void Broadcast(Action<ISphinxOPCClientXEvents> call)
        {
            SphinxOPCClientX[] clients;
            lock (connectedClients)
                clients = connectedClients.ToArray();
            foreach (SphinxOPCClientX client in clients)
                client.Raise(call);
        }

        private void Raise(Action<ISphinxOPCClientXEvents> call)
        {
            foreach (ISphinxOPCClientXEvents sink in sinks.Values.ToArray())
                call(sink);
        }

        // The client's one connection point: its events interface.

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(ISphinxOPCClientXEvents).GUID)
                throw new COMException("The client has no such connection point.", unchecked((int)0x80040200));
            ppCP = this;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(ISphinxOPCClientXEvents).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++lastCookie;
            sinks.Add(pdwCookie, (ISphinxOPCClientXEvents)pUnkSink);
        }

        public void Unadvise(int dwCookie)
        {
            sinks.Remove(dwCookie);
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }
    }
}
