/*
 * Event wraps one access-control event of a given type. It is built either from an EventInfo the
 * client delivers, with ID 0 until stored, or from a database row carrying its AutoID. Code text,
 * priority, time and description are derived from info on each read. IEvent.ID, Controller and
 * Device are computed on first use and kept in fields. Controller is looked up through the
 * parent's Controllers by line and DPU, and Device through that controller's devices by dot ID,
 * with any failure returned as null. CompareTo orders events by time, and Sphinx sorts merged
 * queries with it.
 */
using System;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using SphinxOPCClientXControl1;

namespace dorraNo.IO.Sphinx
{
    [ComVisible(true)]
    public class Event : IEvent, IComparable
    {
        private Sphinx parent;

        /// <summary>
        /// Fixed at construction. It picks the prefix of IEvent.ID and, for database rows, whether
        /// the card columns are read.
        /// </summary>
        private EventTypes type;

        /// <summary>
        /// Zero marks an event that did not come from the database; IEvent.ID then uses a GUID
        /// instead.
        /// </summary>
        private int eventID = 0;

        private EventInfo info;

        /// <summary>
        /// Stays null after a failed lookup, so the next call to IEvent.Controller tries again.
        /// </summary>
        private IController controller = null;

        /// <summary>
        /// Filled by IEvent.Device on its first successful lookup; it stays null after a failure,
        /// so the next call tries again.
        /// </summary>
        private IDevice device = null;

        /// <summary>
        /// Empty until IEvent.ID is first read. From then on the same string is returned, so a GUID
        /// generated once remains the event's ID.
        /// </summary>
        private String fullID = String.Empty;

        internal Event(Sphinx parent, EventTypes type, EventInfo info)
        {
            System.Diagnostics.Trace.WriteLine("Creating new event from the info structure");

            this.parent = parent;

            this.type = type;

            // Haven't been added to a database yet, so we don't know the id
            eventID = 0;

            this.info = info;
        }

        internal Event(Sphinx parent, EventTypes type, OleDbDataReader reader)
        {
            System.Diagnostics.Trace.WriteLine("Creating new event from the database");

            this.parent = parent;
            this.type = type;

            // An unboxing cast, so the AutoID column must hold an int.
            this.eventID = (int) reader["AutoID"];

            this.info = new EventInfo();

            // The time is taken from the second column by position, which depends on the column
            // order the query's * returns. It is parsed from text with the current culture.
            DateTime time = DateTime.Parse(reader[1].ToString());
            // The time is split into the same fields the client fills, and Time rebuilds a
            // DateTime from them.
            info.wYear = (Int16) time.Year;
            info.wMonth = (Int16) time.Month;
            info.wDay = (Int16) time.Day;
            info.wHour = (Int16) time.Hour;
            info.wMinute = (Int16) time.Minute;
            info.wSecond = (Int16) time.Second;
            info.wMilliseconds = (Int16) time.Millisecond;

            info.LineID = (Int32) reader["LineID"];
            info.DPUID = (Int32) reader["DPUID"];
            info.DotID = (Int32) reader["DotID"];
            info.EventCode = (Int32) reader["EVCode"];

            // Only card rows read CardNO and PersonnelID; for other types both stay at their
            // default. CardNO is parsed from text, so a non-numeric value throws FormatException.
            if (type == EventTypes.Card)
            {
                info.CardNumber = Int32.Parse(reader["CardNO"].ToString());

                info.PersonnelID = (Int32) reader["PersonnelID"];
            }
        }

        public int ID
        {
            get { return eventID; }
        }

        String IEvent.ID
        {
            get
            {
                if (fullID == String.Empty)
                {
                    // Combine the type and ID if required
                    string typeDesignator = String.Empty;

                    // For example, a hardware event with AutoID 42 gives "H42", a card event from
                    // the client gives "C" followed by 32 hex digits, and an Unknown event gets no
                    // prefix.
                    switch (type)
                    {
                        case EventTypes.Unknown:
                            typeDesignator = "";

                            break;

                        case EventTypes.Hardware:
                            typeDesignator = "H";

                            break;

                        case EventTypes.Card:
                            typeDesignator = "C";
                            break;

                        case EventTypes.ABP:
                            typeDesignator = "A";
                            break;
                    }

                    String idNumber = String.Empty;

                    // If we've not been added to a database yet, we'll need to make one up!
                    if (eventID == 0)
                    {
                        // The "N" format writes the GUID as 32 hex digits without hyphens.
                        idNumber = Guid.NewGuid().ToString("N");
                    }
                    else
                    {
                        idNumber = eventID.ToString();
                    }

                    fullID = typeDesignator + idNumber;

                    System.Diagnostics.Trace.WriteLine("Created full ID of " + fullID);
                }

                return fullID;
            }
        }

        public DateTime Time
        {
            get
            {
                // The DateTime constructor throws ArgumentOutOfRangeException when the fields form
                // no valid date, such as a month of 0.
                return new DateTime(info.wYear, info.wMonth, info.wDay, info.wHour, info.wMinute, info.wSecond, info.wMilliseconds);
            }
        }

        public EventTypes Type
        {
            get
            {
                return type;
            }
        }

        public EventCodes Code
        {
            get
            {
                return (EventCodes) info.EventCode;
            }
        }

        public String CodeText
        {
            get
            {
                // Codes without a case fall to the default, which appends the enum's ToString: its
                // member name if it has one, otherwise the number.
                switch (Code)
                {
                    case EventCodes.ControllerReset:
                        return "Controller reset";

                    case EventCodes.ControllerPowerOff:
                        return "Controller turned off";

                    case EventCodes.ControllerPowerOn:
                        return "Controller turned on";

                    case EventCodes.ControllerDisconnected:
                        return "Controller disconencted";

                    case EventCodes.ControllerEventsFull:
                        return "Controller memory has reached 90% full";

                    case EventCodes.DoorOpened:
                        return "Door opened normally";

                    case EventCodes.DoorClosed:
                        return "Door closed normally";

                    case EventCodes.DoorOpenedUnusual:
                        return "Door open unusually";

                    case EventCodes.DoorClosedUnusual:
                        return "Door closed unusually";

                    case EventCodes.DoorOpenTooLong:
                        return "Door was left opened longer than the allowed time";

                    case EventCodes.DoorStatusChanged:
                        return "Door status changed";

                    case EventCodes.DoorLocked:
                        return "Door locked";

                    case EventCodes.DoorUnlocked:
                        return "Door unlocked";

                    case EventCodes.DoorLockOpened:
                        return "Door lock opened";

                    case EventCodes.DoorLockClosed:
                        return "Door lock closed";

                    case EventCodes.DoorReaderEnabled:
                        return "Reader enabled";

                    case EventCodes.DoorReaderDisabled:
                        return "Reader disabled";

                    case EventCodes.DoorExitButton:
                        return "Exit button pressed";

                    case EventCodes.DoorExitButtonReleased:
                        return "Exit button released";

                    case EventCodes.DoorExitButtonEnabled:
                        return "Exit button enabled";

                    case EventCodes.DoorExitButtonDisabled:
                        return "Exit button disabled";

                    case EventCodes.CardSwipedValid:
                        return "Valid card swiped";

                    case EventCodes.CardSwipedSupervisor:
                        return "Supervisor card swiped";

                    case EventCodes.CardSwipedInvalid:
                        return "Invalid card swiped";

                    case EventCodes.CardSwipedInvalidDoor:
                        return "Invalid door/time for card";

                    case EventCodes.ExtensionInputActive:
                        return "Extension input active";

                    case EventCodes.ExtensionInputInactive:
                        return "Extension input inactive";

                    case EventCodes.ExtensionRelayOpened:
                        return "Extension relay opened";

                    case EventCodes.ExtensionRelayClosed:
                        return "Extension relay closed";

                    case EventCodes.UserAreaChanged:
                        return "User area/extent changed";

                    default:
                        return "Event code " + Code;
                }
            }
        }

        /// <summary>
        /// The readable code text serves as the event type for IEvent, not the EventTypes value.
        /// </summary>
        String IEvent.Type
        {
            get { return CodeText; }
        }

        public int LineID
        {
            get { return info.LineID; }
        }

        public int DPUID
        {
            get { return info.DPUID; }
        }

        public int DotID
        {
            get { return info.DotID; }
        }

        public int CardSerial
        {
            get { return info.CardNumber; }
        }

        public int PersonnelID
        {
            get { return info.PersonnelID; }
        }

        /// <summary>
        /// Each read builds a new Personnel, which asks the client again. An ID of 0 skips the
        /// call, and any exception from the lookup yields an empty name.
        /// </summary>
        private String PersonnelName
        {
            get
            {
                if (info.PersonnelID == 0)
                    return String.Empty;

                try
                {
                    Personnel p = new Personnel(parent, info.PersonnelID);
                    return p.Name;
                }
                catch (Exception)
                {
                    return String.Empty;
                }
            }
        }

        String IEvent.Person
        {
            get { return PersonnelName; }
        }

        public String Description
        {
            get
            {
                string description = CodeText;

                // Only positive IDs add the person. For example, DoorOpened with personnel ID 12
                // gives "Door opened normally by " followed by the name, which is empty if the
                // lookup fails.
                if (info.PersonnelID > 0)
                    description += " by " + PersonnelName;

                return description;
            }
        }

        public EventPriority Priority
        {
            get
            {
                // Codes without a case fall to the default priority.
                switch (Code)
                {
                    case EventCodes.ControllerReset:
                        return EventPriority.Normal;

                    case EventCodes.ControllerPowerOff:
                        return EventPriority.High;

                    case EventCodes.ControllerPowerOn:
                        return EventPriority.Normal;

                    case EventCodes.ControllerDisconnected:
                        return EventPriority.High;

                    case EventCodes.ControllerEventsFull:
                        return EventPriority.High;

                    case EventCodes.DoorOpened:
                        return EventPriority.Normal;

                    case EventCodes.DoorClosed:
                        return EventPriority.Normal;

                    case EventCodes.DoorOpenedUnusual:
                        return EventPriority.Medium;

                    case EventCodes.DoorClosedUnusual:
                        return EventPriority.Medium;

                    case EventCodes.DoorOpenTooLong:
                        return EventPriority.Medium;

                    case EventCodes.DoorStatusChanged:
                        return EventPriority.Normal;

                    case EventCodes.DoorLocked:
                        return EventPriority.Normal;

                    case EventCodes.DoorUnlocked:
                        return EventPriority.Normal;

                    case EventCodes.DoorLockOpened:
                        return EventPriority.Normal;

                    case EventCodes.DoorLockClosed:
                        return EventPriority.Normal;

                    case EventCodes.DoorReaderEnabled:
                        return EventPriority.Normal;

                    case EventCodes.DoorReaderDisabled:
                        return EventPriority.Normal;

                    case EventCodes.DoorExitButton:
                        return EventPriority.Normal;

                    case EventCodes.DoorExitButtonReleased:
                        return EventPriority.Normal;

                    case EventCodes.DoorExitButtonEnabled:
                        return EventPriority.Normal;

                    case EventCodes.DoorExitButtonDisabled:
                        return EventPriority.Normal;

                    case EventCodes.CardSwipedValid:
                        return EventPriority.Normal;

                    case EventCodes.CardSwipedSupervisor:
                        return EventPriority.Normal;

                    case EventCodes.CardSwipedInvalid:
                        return EventPriority.Medium;

                    case EventCodes.CardSwipedInvalidDoor:
                        return EventPriority.Medium;

                    case EventCodes.ExtensionInputActive:
                        return EventPriority.Normal;

                    case EventCodes.ExtensionInputInactive:
                        return EventPriority.Normal;

                    case EventCodes.ExtensionRelayOpened:
                        return EventPriority.Normal;

                    case EventCodes.ExtensionRelayClosed:
                        return EventPriority.Normal;

                    case EventCodes.UserAreaChanged:
                        return EventPriority.Normal;

                    default:
                        return EventPriority.Uknown;
                }
            }
        }

        public override string ToString()
        {
            // This text appears in the trace Sphinx writes for each new event; it leaves out time
            // and code.
            return
                "Line: " + LineID +
                ", DPU: " + DPUID +
                ", Card: " + CardSerial +
                ", Person: " + PersonnelID +
                ", Dot: " + DotID +
                ", 11: " + info.EnterArea +
                ", 12: " + info.ExitArea;
        }

        /// <summary>
        /// The cast requires obj to be an Event: another type throws InvalidCastException and null
        /// throws NullReferenceException. Equal times compare as 0, and since List.Sort is not
        /// stable, such events end up in no set order.
        /// </summary>
        public int CompareTo(Object obj)
        {
            DateTime compareTime = ((Event) obj).Time;

            if (Time < compareTime)
                return -1;
            else if (Time > compareTime)
                return 1;
            else
                return 0;
        }

        IController IEvent.Controller()
        {
            try
            {
                if (controller == null)
                {
                    System.Diagnostics.Trace.WriteLine("Getting controller " + info.LineID + ", " + info.DPUID + " for an event");
                    // The Controllers indexer takes line then DPU; if it throws, the catch below
                    // returns null.
                    controller = parent.Controllers[info.LineID, info.DPUID];
                }

                return controller;
            }
            catch (Exception)
            {
                return null;
            }
        }

        IDevice IEvent.Device()
        {
            try
            {
                if (device == null)
                {
                    System.Diagnostics.Trace.WriteLine("Getting device " + info.DotID + " for an event");
                    // This goes through IEvent.Controller and so caches the controller too. A null
                    // controller causes an exception here, which the catch turns into null.
                    device = ((IEvent) this).Controller().Devices[info.DotID.ToString()];
                }

                return device;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
