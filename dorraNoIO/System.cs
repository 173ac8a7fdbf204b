/*
 * Defines what a host sees of an access-control or I/O system: its capabilities, controllers,
 * login, event history over a time range, shutdown and live events. Live events reach .NET hosts
 * through NewIOEvent and COM hosts through the NewIOEventC connection point of System_COMEvents.
 * Failures are reported with the IOException family declared here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace dorraNo.IO
{
    /// <summary>
    /// Each value is a single bit, so values combine; a combination prints as names joined by
    /// commas, such as "IsConnectable, IsConnected".
    /// </summary>
    [Flags]
    public enum SystemCapabilities
    {
        IsConnectable = 0x1,
        IsConnected = 0x2,
        IsLoggedIn = 0x4,
        CanPersistConfiguration = 0x8
    }

    public enum EventPriority
    {
        /// <summary>
        /// Uknown is 0, which is the default of an unset priority.
        /// </summary>
        Uknown,
        Normal,
        Medium,
        High
    }

    /// <summary>
    /// An access-control or I/O system as a host sees it.
    /// </summary>
    public interface ISystem
    {
        SystemCapabilities Capabilities { get; }
        string Name { get; }
        IControllers Controllers { get; }
        void Login(string username, string password);
        IEnumerable<IEvent> GetEvents(DateTime start, DateTime end);
        void Shutdown();
        event EventHandler<NewIOEventEventArgs> NewIOEvent;
    }

    public interface IEvent
    {
        string ID { get; }
        string Type { get; }
        string Person { get; }
        DateTime Time { get; }
        string Description { get; }
        EventPriority Priority { get; }
        IController Controller();
        IDevice Device();
    }

    public class NewIOEventEventArgs : EventArgs
    {
        public NewIOEventEventArgs(IEvent ioEvent)
        {
            Event = ioEvent;
        }

        public IEvent Event { get; }
    }

    /// <summary>
    /// The outgoing interface through which COM hosts receive new events.
    /// </summary>
    [ComVisible(true), Guid("6A0F54C1-3C8E-4B0A-9D52-1F3B7E2C9A41"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISystemCOMEvents
    {
        /// <summary>
        /// This name matches the NewIOEventC event of System_COMEvents, since ComSourceInterfaces
        /// ties events to source-interface methods by name.
        /// </summary>
        void NewIOEventC(IEvent ioEvent);
    }

    public delegate void NewIOEventCEventHandler(IEvent ioEvent);

    /// <summary>
    /// Base class of the systems that raise new events to COM hosts as well as to .NET ones.
    /// </summary>
    [ComVisible(true), ComSourceInterfaces(typeof(ISystemCOMEvents))]
    public abstract class System_COMEvents
    {
        public event NewIOEventCEventHandler NewIOEventC;

        protected void OnNewIOEventC(IEvent ioEvent)
        {
            // When there is no subscriber, the null-conditional call does nothing.
            NewIOEventC?.Invoke(ioEvent);
        }
    }

    /// <summary>
    /// Inside dorraNo.IO this name means this class, not System.IO.IOException; code that imports
    /// both namespaces must qualify it.
    /// </summary>
    public class IOException : Exception
    {
        public IOException(string message) : base(message) { }
        public IOException(string message, Exception inner) : base(message, inner) { }
    }

    public class IOItemNotFoundException : IOException
    {
        public IOItemNotFoundException(string item) : base("The " + item + " was not found.") { }
    }

    public class IOSystemConnectionException : IOException
    {
        public IOSystemConnectionException(string message) : base(message) { }
        public IOSystemConnectionException(string message, Exception inner) : base(message, inner) { }
    }
}
