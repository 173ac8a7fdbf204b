// Does the host's part for each driver: loads it, drives it as the host would and prints what
// comes back. One command a driver.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using dorraNo.IO;
using dorraNo.IO.Net2;
using dorraNo.IO.Sphinx;
using dorraNo.IO.Velleman;
using ICIO;
using Paxton.Net2.OemClientLibrary;
using SphinxOPCClientXControl1;

static class Program
{
    /// <summary>
    /// The first argument picks the driver, and the argument count must match that driver; anything
    /// else, including no arguments at all, prints the usage and returns 1.
    /// </summary>
    static int Main(string[] args)
    {
        switch (args.Length > 0 ? args[0] : "")
        {
            case "sphinx" when args.Length == 5:
                Sphinx(args[1], args[2], args[3], int.Parse(args[4]));
                return 0;
            case "net2" when args.Length == 5:
                // Returns the method's own exit code: 0 on success, or 2 when the connection or
                // the login is refused.
                return Net2(args[1], int.Parse(args[2]), args[3], args[4]);
            case "velleman" when args.Length == 3:
                Velleman(args[1], args[2]);
                return 0;
            default:
                Console.Error.WriteLine("Usage: Example sphinx <connection string> <operator> <password> <card number>");
                Console.Error.WriteLine("       Example net2 <host> <port> <operator> <password>");
                Console.Error.WriteLine("       Example velleman <serial port> <board address>");
                return 1;
        }
    }

    /// <summary>
    /// Connects to a relay board, lists its ports and switches the first one on and off.
    /// </summary>
    static void Velleman(string port, string address)
    {
        _IODevice device = new COMInterface();
        // The port and the board address go as one comma-joined string, so COM3 and 1 become
        // "COM3,1".
        device.Connect(port + "," + address);
        Console.WriteLine("Connected to the relay board at address " + address + " on " + port);
        // Ports are numbered from 0 to Ports - 1, and each line shows a port's name, type,
        // direction and current value.
        for (int i = 0; i < device.Ports; i++)
            Console.WriteLine("Port " + i + ": " + device.get_PortName(i) + ", " + device.get_PortType(i) + ", " + device.get_PortDirection(i) + ", " + device.get_PortValue(i));
        // Port 0 is set on and then off, and its value is read back after each write.
        foreach (bool state in new[] { true, false })
        {
            device.set_PortValue(0, state);
            Console.WriteLine(device.get_PortName(0) + " is now " + (((bool)device.get_PortValue(0)) ? "on" : "off"));
        }
        device.Disconnect();
    }

    /// <summary>
    /// Opens the access-control system's database, logs in, lists the controllers and their dots,
    /// switches the first writable on/off dot on, has a card presented at the first door and
    /// prints the events that arrive and the day's history.
    /// </summary>
    static void Sphinx(string connectionString, string operatorName, string password, int card)
    {
        // The concrete object is kept for the Controllers cast below, while the ISystem reference
        // covers the interface calls.
        var sphinx = new dorraNo.IO.Sphinx.Sphinx(connectionString);
        ISystem system = sphinx;
        // The handler is attached before login, so events raised during the whole run are printed.
        system.NewIOEvent += (sender, e) => Console.WriteLine("New event: " + Describe(e.Event));
        Console.WriteLine("Opened " + system.Name + " (" + system.Capabilities + ")");

        system.Login(operatorName, password);
        Console.WriteLine("Logged in as " + operatorName);
        IDevice output = null;
        foreach (IController controller in system.Controllers)
        {
            Console.WriteLine("Controller " + controller.ID + ": " + controller.Name);
            foreach (IDevice dot in controller.Devices)
            {
                // The first writable Boolean device across all controllers becomes the one that is
                // switched on.
                if (output == null && !dot.ReadOnly && dot.ValueType == dorraNo.IO.ValueType.Boolean)
                    output = dot;
                Console.WriteLine("  Dot " + dot.ID + ": " + dot.Name + ", " + dot.Type + (dot.ReadOnly ? ", read-only" : "") + ", " + dot.ValueType + " " + dot.Value +
                    " [" + string.Join(", ", dot.Values.Select(v => v.Value + " " + v.Name)) + "]");
            }
        }

        Console.WriteLine("Switching " + output.Name + " on");
        output.Value = true;
        Console.WriteLine(output.Name + " is now " + output.Value);

        // The interface view lacks Dots, LineID and DPUID, so the first controller is cast to the
        // concrete Controller.
        Controller first = sphinx.Controllers.Cast<Controller>().First();
        Dot door = first.Dots[1];
        Console.WriteLine("Card " + card + " presented at " + door.Name);
        SphinxOPCClientX.PresentCard(first.LineID, first.DPUID, door.ID, card);

        Console.WriteLine("Today's history:");
        // The history covers the span from midnight today up to now.
        foreach (IEvent e in system.GetEvents(DateTime.Today, DateTime.Now))
            Console.WriteLine("  " + Describe(e));
        system.Shutdown();
    }

    static string Describe(IEvent e)
    {
        // A null controller or device leaves its name empty, so the text then ends in "at , ".
        return e.Time.ToString("HH:mm:ss") + " " + e.ID + " " + e.Description + " (" + e.Priority + ") at " +
            e.Controller()?.Name + ", " + e.Device()?.Name;
    }

    /// <summary>
    /// Sets up a site with two operators and two doors on the port, then connects to it,
    /// authenticates, lists the doors, monitors them, opens and closes one, pulses the other and
    /// prints the events that arrive and the event log.
    /// </summary>
    static int Net2(string host, int port, string operatorName, string password)
    {
        // Each using var is disposed at the end of the method in reverse order: the client first,
        // then the site.
        using var site = new Net2Site(port);
        site.AddOperator(1, "System engineer", "net2");
        site.AddOperator(2, "Reception", "frontdesk");
        site.AddDoor(1001, "Main door", 0x0E);
        site.AddDoor(1002, "Goods in", 0x0E);

        using var client = new Net2Client(host, port);
        // A failed connection or login returns 2, after printing the client's last error message.
        if (!client.CheckConnection())
        {
            Console.WriteLine("No connection: " + client.LastErrorMessage);
            return 2;
        }
        Console.WriteLine("Connected to " + client.ServerHostName);
        if (!client.AuthenticateUser(operatorName, password))
        {
            Console.WriteLine(operatorName + " was refused: " + client.LastErrorMessage);
            return 2;
        }
        Console.WriteLine("Authenticated as " + operatorName);
        foreach (var door in client.GetDoors())
            Console.WriteLine("Door " + door.Item1 + ": " + door.Item2 + ", " + Flags(door.Item3));

        // The start is taken before the door actions and set back one second, so the log query
        // below covers every event they raise.
        DateTime start = DateTime.Now.AddSeconds(-1);
        // Both handlers are attached before monitoring starts, so status changes and access events
        // from the actions below are printed.
        client.Net2AccessEvent += (sender, id, time, type, sub, address, user) => Console.WriteLine("Access event " + id + " at door " + address + ": " + type + ", " + sub + " (" + user + ")");
        client.Net2DoorStatusChangedEvent += (sender, address, status) => Console.WriteLine("Door " + address + " status: " + Flags(status));
        client.MonitorAllDoors();

        client.OpenDoor(1001);
        client.CloseDoor(1001);
        client.ControlDoorEx(1002, 1, 1, 500, 1);
        Thread.Sleep(1000);
        site.PresentCard(1001, "Jane Smith");

        Console.WriteLine("Event log, newest first:");
        // The filter uses DataTable expression syntax, where a date literal sits between # signs
        // in month/day/year form. The invariant culture keeps the digits and separators
        // independent of the machine's settings. Sorting by EventId in descending order lists the
        // newest first.
        DataTable log = client.ViewEvents(string.Format(CultureInfo.InvariantCulture, "EventDateTime >= #{0:MM/dd/yyyy HH:mm:ss}#", start), "EventId DESC").Tables[0];
        foreach (DataRow row in log.Rows)
            Console.WriteLine("  " + row["EventId"] + " " + ((DateTime)row["EventDateTime"]).ToString("HH:mm:ss.fff") + " door " + row["Address"] + ": " + row["EventTypeDescription"] + " (" + row["Username"] + ")");
        return 0;
    }

    static string Flags(DoorStatusFlags status)
    {
        // The zero value is skipped because HasFlag(0) is true for every status; the set flags
        // that remain are joined with " | ".
        return string.Join(" | ", Enum.GetValues<DoorStatusFlags>().Where(flag => flag != 0 && status.HasFlag(flag)));
    }
}
