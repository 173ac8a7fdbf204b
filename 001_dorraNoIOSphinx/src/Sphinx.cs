/*
 * Sphinx is the COM-visible system object that owns the client control and a direct OleDb
 * connection to the same database. Callers open the database, through the string constructor or
 * OpenDatabase, and then call Login, which logs in and connects. Dispose undoes these steps in
 * reverse order, each only while it is still active. Live events arrive as raw buffers through the
 * Received handlers, are unpacked into Event objects and raised on both NewIOEvent and the COM
 * event base. Dot-state notifications refresh the controllers, and past events are queried per
 * table by time range.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using SphinxOPCClientXControl1;
using System.Collections.Generic;

namespace dorraNo.IO.Sphinx
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class Sphinx : System_COMEvents, ISystem, IDisposable
    {
        /// <summary>
        /// Dot and Personnel reach the client through their parent reference to this object.
        /// </summary>
        internal SphinxOPCClientXControl1.SphinxOPCClientX Client;
        private SphinxOPCClientXSink ClientSink;
        /// <summary>
        /// GetEvents runs its queries on this connection; Dispose sets it to null after closing it.
        /// </summary>
        internal OleDbConnection Database;

        /// <summary>
        /// Built on the first read of Controllers. While it is null, dot-state notifications do
        /// nothing.
        /// </summary>
        private Controllers controllers = null;

        public event EventHandler<NewIOEventEventArgs> NewIOEvent;

        public SystemCapabilities Capabilities
        {
            get
            {
                // Connected and logged in are reported only while the client is.
                SystemCapabilities capabilities = SystemCapabilities.IsConnectable | SystemCapabilities.CanPersistConfiguration;
                if (Client.Logined)
                    capabilities |= SystemCapabilities.IsLoggedIn;
                if (Client.Connected())
                    capabilities |= SystemCapabilities.IsConnected;
                return capabilities;
            }
        }

        public Sphinx(String connectionString)
            : this()
        {
            OpenDatabase(connectionString);
        }

        public void OpenDatabase(String connectionString)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("Opening the database directly");

                Database = new OleDbConnection(connectionString);
                Database.Open();

                System.Diagnostics.Trace.WriteLine("Opening the database in the client");

                // The client receives the same connection string as the direct connection and
                // opens its own connection with it.
                Client.DataBaseConnectionString = connectionString;
                Client.DataBaseOpen();

                if (!Client.DataBaseConnected)
                    throw new IOSystemConnectionException("Unable to open the database.");
            }
            catch (IOException e)
            {
                System.Diagnostics.Trace.WriteLine("Database connection exception: " + e);

                throw;
            }
            catch (Exception e)
            {
                // Exceptions not caught above are traced and rethrown as
                // IOSystemConnectionException, with the original kept as the inner exception.
                System.Diagnostics.Trace.WriteLine("Database connection exception: " + e);

                throw new IOSystemConnectionException(e.Message, e);
            }
        }

        /// <summary>
        /// The credentials are set on the client before Login. A failed login throws before any
        /// attempt to connect, and a failed connect throws after the login has succeeded.
        /// </summary>
        public void Login(String username, String password)
        {
            System.Diagnostics.Trace.WriteLine("Logging in as " + username);

            Client.OperatorName = username;
            Client.OperatorPassword = password;
            Client.Login();

            if (!Client.Logined)
                throw new IOSystemConnectionException("Unable to login.");

            System.Diagnostics.Trace.WriteLine("Connecting to the server");

            Client.Connect();

            if (!Client.Connected())
                throw new IOSystemConnectionException("Unable to connect to the server.");
        }

        public String Name
        {
            get
            {
                return "Sphinx access control system on " + Client.ServerName;
            }
        }

        public Controllers Controllers
        {
            get
            {
                if (controllers == null)
                    controllers = new Controllers(this);

                return controllers;
            }
        }

        IControllers ISystem.Controllers
        {
            get
            {
                return Controllers;
            }
        }

        /// <summary>
        /// The notification carries no details, so every loaded controller is refreshed.
        /// </summary>
        private void ClientSink_OnControllerDotStateChanged()
        {
            System.Diagnostics.Trace.WriteLine("Dot state has changed");

            if (controllers != null)
            {
                System.Diagnostics.Trace.WriteLine("Updating controllers");
                controllers.Update();
            }
        }

        private void ReceivedABPEvents(Object Data, Int32 EventCount)
        {
            ReceivedEvents(EventTypes.ABP, Data, EventCount);
        }

        private void ReceivedCardEvents(Object Data, Int32 EventCount)
        {
            ReceivedEvents(EventTypes.Card, Data, EventCount);
        }

        private void ReceivedHardwareEvents(Object Data, Int32 EventCount)
        {
            ReceivedEvents(EventTypes.Hardware, Data, EventCount);
        }

        /// <summary>
        /// Each unpacked EventInfo becomes a new Event with ID 0. If data is not a byte array,
        /// there are no events, and the count is capped at what the buffer holds. Any exception,
        /// including one from a subscriber, is traced and swallowed, and the rest of that batch is
        /// skipped.
        /// </summary>
        private void ReceivedEvents(EventTypes type, Object data, Int32 count)
        {
            System.Diagnostics.Trace.WriteLine("Received new event: " + count);

            try
            {
                ArrayList events = DelphiArrays.ExtractItems(data, count, typeof(EventInfo));

                foreach (EventInfo info in events)
                {
                    Event receivedEvent = new Event(this, type, info);

                    switch (receivedEvent.Code)
                    {
                        case EventCodes.DoorLockOpened:
                            break;

                        case EventCodes.DoorLockClosed:
                            break;
                    }

                    System.Diagnostics.Trace.WriteLine("Sending new event: " + receivedEvent);

                    // The field is null when nothing has subscribed. Subscribers are raised before
                    // the COM event base.
                    if (NewIOEvent != null)
                        NewIOEvent(this, new NewIOEventEventArgs(receivedEvent));
                    base.OnNewIOEventC(receivedEvent);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Event receiver exception: " + e);
            }
        }

        [ComVisible(false)]
        public List<Event> GetEvents(EventTypes type, DateTime start)
        {
            // The range ends at the current local time.
            return GetEvents(type, start, DateTime.Now);
        }

        [ComVisible(false)]
        public List<Event> GetEvents(EventTypes type, DateTime start, DateTime end)
        {
            List<Event> resultEvents = new List<Event>();

            System.Diagnostics.Trace.WriteLine("Getting events between " + start + " and " + end);

            String dataTable = String.Empty;

            // A type other than these three leaves dataTable empty, so the query has no table name
            // and ExecuteReader throws.
            switch (type)
            {
                case EventTypes.Hardware:
                    dataTable = "Access_TransEvent";

                    break;

                case EventTypes.Card:
                    dataTable = "Access_TransCard";

                    break;

                case EventTypes.ABP:
                    dataTable = "Access_TransArea";

                    break;
            }

            // The table name comes only from the fixed set above. The times are positional ?
            // parameters, which OleDb binds in the order they are added, so Start must be added
            // before End.
            OleDbCommand command = new OleDbCommand("Select * From " + dataTable + " Where EVTime Between ? And ? Order By EVTime", Database);

            // SQL Between includes both ends, so events at exactly start or end are returned.
            command.Parameters.Add(new OleDbParameter("Start", OleDbType.Date, 0, ParameterDirection.Input, false, 0x0, 0x0, string.Empty, DataRowVersion.Default, start));
            command.Parameters.Add(new OleDbParameter("End", OleDbType.Date, 0, ParameterDirection.Input, false, 0x0, 0x0, string.Empty, DataRowVersion.Default, end));

            OleDbDataReader reader = command.ExecuteReader();

            // The reader is closed also when an event fails to read, so the connection is free
            // again.
            try
            {
                if (reader.HasRows)
                    while (reader.Read())
                        resultEvents.Add(new Event(this, type, reader));
            }
            finally
            {
                reader.Close();
            }

            System.Diagnostics.Trace.WriteLine("Returning " + resultEvents.Count + " events");

            return resultEvents;
        }

        [ComVisible(false)]
        public IEnumerable<IEvent> GetEvents(DateTime start, DateTime end)
        {
            List<IEvent> returnEvents = new List<IEvent>();

            // Three queries run one after another, one per table. Sort then orders the merged list
            // by Event.CompareTo.
            foreach (Event e in GetEvents(EventTypes.Card, start, end))
                returnEvents.Add(e);

            foreach (Event e in GetEvents(EventTypes.Hardware, start, end))
                returnEvents.Add(e);

            foreach (Event e in GetEvents(EventTypes.ABP, start, end))
                returnEvents.Add(e);

            returnEvents.Sort();

            return returnEvents;
        }

        public void Shutdown()
        {
            Dispose();
        }

        /// <summary>
        /// The steps run in reverse order of setup: disconnect, log out, close the client's
        /// database, then close the direct connection. Each step is guarded and Database is set to
        /// null, so a second call only performs the checks.
        /// </summary>
        public void Dispose()
        {
            if (Client.Connected())
            {
                System.Diagnostics.Trace.WriteLine("Disconnecting from the server");
                Client.Disconnect();
            }

            if (Client.Logined)
            {
                System.Diagnostics.Trace.WriteLine("Logging out");
                Client.LogOut();
            }

            if (Client.DataBaseConnected)
            {
                System.Diagnostics.Trace.WriteLine("Closing the database in the client");
                Client.DataBaseClose();
            }

            if (Database != null)
            {
                System.Diagnostics.Trace.WriteLine("Closing the database directly");

                Database.Close();
                Database = null;
            }
        }
    }
}
