// Stand-in for the type libraries of the host that loads the relay-board driver: the ICIO
// device interface that the host calls, and VBA's VbVarType that it uses for port types.
using System;

namespace ICIO
{
    [Flags]
    public enum IOPortDirection
    {
        Input = 1,
        Output = 2
    }

    /// <summary>
    /// A device of ports that the host connects to by a device string, then reads and sets.
    /// </summary>
    public interface _IODevice
    {
        void Connect(string deviceString);
        void Disconnect();
        int Ports { get; }
        IOPortDirection get_PortDirection(int index);
        string get_PortName(int index);
        VBA.VbVarType get_PortType(int index);
        object get_PortValue(int index);
        void set_PortValue(int index, object value);
    }

    public interface IODevice : _IODevice
    {
    }
}

namespace VBA
{
    public enum VbVarType
    {
        vbBoolean = 11
    }
}
