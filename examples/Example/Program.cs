// Does the host's part for each driver: loads it, drives it as the host would and prints what
// comes back. One command a driver.
using System;
using System.Linq;
using dorraNo.IO;
using dorraNo.IO.Sphinx;
using dorraNo.IO.Velleman;
using ICIO;
using SphinxOPCClientXControl1;

static class Program
{
    static int Main(string[] args)
    {
        switch (args.Length > 0 ? args[0] : "")
        {
            case "sphinx" when args.Length == 5:
                Sphinx(args[1], args[2], args[3], int.Parse(args[4]));
                return 0;
            case "velleman" when args.Length == 3:
                Velleman(args[1], args[2]);
                return 0;
            default:
                Console.Error.WriteLine("Usage: Example sphinx <connection string> <operator> <password> <card number>");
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
        device.Connect(port + "," + address);
        Console.WriteLine("Connected to the relay board at address " + address + " on " + port);
        for (int i = 0; i < device.Ports; i++)
            Console.WriteLine("Port " + i + ": " + device.get_PortName(i) + ", " + device.get_PortType(i) + ", " + device.get_PortDirection(i) + ", " + device.get_PortValue(i));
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
        var sphinx = new dorraNo.IO.Sphinx.Sphinx(connectionString);
        ISystem system = sphinx;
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
                if (output == null && !dot.ReadOnly && dot.ValueType == dorraNo.IO.ValueType.Boolean)
                    output = dot;
                Console.WriteLine("  Dot " + dot.ID + ": " + dot.Name + ", " + dot.Type + (dot.ReadOnly ? ", read-only" : "") + ", " + dot.ValueType + " " + dot.Value +
                    " [" + string.Join(", ", dot.Values.Select(v => v.Value + " " + v.Name)) + "]");
            }
        }

        Console.WriteLine("Switching " + output.Name + " on");
        output.Value = true;
        Console.WriteLine(output.Name + " is now " + output.Value);

        Controller first = sphinx.Controllers.Cast<Controller>().First();
        Dot door = first.Dots[1];
        Console.WriteLine("Card " + card + " presented at " + door.Name);
        SphinxOPCClientX.PresentCard(first.LineID, first.DPUID, door.ID, card);

        Console.WriteLine("Today's history:");
        foreach (IEvent e in system.GetEvents(DateTime.Today, DateTime.Now))
            Console.WriteLine("  " + Describe(e));
        system.Shutdown();
    }

    static string Describe(IEvent e)
    {
        return e.Time.ToString("HH:mm:ss") + " " + e.ID + " " + e.Description + " (" + e.Priority + ") at " +
            e.Controller()?.Name + ", " + e.Device()?.Name;
    }
}
