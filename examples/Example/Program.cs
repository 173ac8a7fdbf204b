// Does the host's part for each driver: loads it, drives it as the host would and prints what
// comes back. One command a driver.
using System;
using dorraNo.IO.Velleman;
using ICIO;

static class Program
{
    static int Main(string[] args)
    {
        switch (args.Length > 0 ? args[0] : "")
        {
            case "velleman" when args.Length == 3:
                Velleman(args[1], args[2]);
                return 0;
            default:
                Console.Error.WriteLine("Usage: Example velleman <serial port> <board address>");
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
}
