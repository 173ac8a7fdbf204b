/*
 * Describes a system's controllers, each with an ID, a name and devices, found by ID.
 */
using System.Collections.Generic;

namespace dorraNo.IO
{
    public interface IController
    {
        string ID { get; }
        string Name { get; }
        IDevices Devices { get; }
    }

    public interface IControllers : IEnumerable<IController>
    {
        int Count { get; }
        IController this[string id] { get; }
    }
}
