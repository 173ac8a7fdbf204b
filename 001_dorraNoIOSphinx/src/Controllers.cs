using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SphinxOPCClientXControl1;

/// <summary>
/// \addtogroup BriviRix
/// dorraNoIO SPHINX API
/// \{
/// </summary>
/// \addtogroup Controllers
/// Controllers, Controller, Read and Write methods
/// \{
namespace dorraNo.IO.Sphinx
{
  /// <summary>
  /// Collection of Controller Objects
  /// </summary>
  [ComVisible(true)]
  public class Controllers : IControllers, IEnumerable<IController>, IEnumerable<Controller>
  {
    // The parent Sphinx Object
    private Sphinx parent;
    // Dictionary of Controllers, keyed by line and DPUID
    private Dictionary<Tuple<int, int>, Controller> controllers = new Dictionary<Tuple<int, int>, Controller>();

    /// <summary>
    /// Collection of Controller Objects
    /// </summary>
    /// <param name="parent">Sphinx object</param>
    internal Controllers(Sphinx parent)
    {
      Trace.WriteLine("Creating Controllers");
      this.parent = parent;
      Update();
    }

    /// <summary>
    /// Entries are merged by line and DPUID. An existing Controller object is reloaded in place, so
    /// references already handed out stay current. Entries missing from the source are never
    /// removed.
    /// </summary>
    internal void Update()
    {
      var Client = parent.Client;
      if (Client != null && Client.Logined)
      {
        Trace.WriteLine("Updating controllers from the client");
        // The item count is passed separately because the client returns an array without its
        // length.
        foreach (ControllerInfo info in DelphiArrays.ExtractItems(Client.GetControllers(), Client.GetControllerCount(), typeof(ControllerInfo)))
        {
          Tuple<int, int> key = Tuple.Create(info.LineID, info.DPUID);
          if (controllers.ContainsKey(key))
            controllers[key].Load(info);
          else
            controllers.Add(key, new Controller(parent, info));
        }
      } else {
        Trace.WriteLine("Updating controllers from the database");
        // parent.Database must already be an open connection.
        OleDbCommand command = new OleDbCommand("Select * From Access_Dpues Order By DPUID", parent.Database);
        OleDbDataReader reader = command.ExecuteReader();
        try
        {
          while (reader.Read())
          {
            // The cast throws if DPUID is DBNull or is not stored as a 32-bit integer.
            Tuple<int, int> key = Tuple.Create((int)reader["LineID"], (int)reader["DPUID"]);
            if (controllers.ContainsKey(key))
              controllers[key].Load(reader);
            else
              controllers.Add(key, new Controller(parent, reader));
          }
        }
        finally
        {
          // Closed also when a row fails to load, so the connection is free again.
          reader.Close();
        }
      }
    }
    /// <summary>
    /// The number of Controllers in the collection
    /// </summary>
    public int Count
    {
      get { return controllers.Count; }
    }
    /// <summary>
    /// Allows fetching of a particular Controller
    /// </summary>
    /// <param name="lineID">Line ID</param>
    /// <param name="dpuID">Controller ID</param>
    /// <returns>Controller object</returns>
   public Controller this[int lineID, int dpuID]
    {
      // Found by its key in the dictionary. When nothing matches, this throws instead of
      // returning null.
      get
      {
        Controller controller;
        if (controllers.TryGetValue(Tuple.Create(lineID, dpuID), out controller))
          return controller;
        throw new IOItemNotFoundException("controller");
      }
    }

    /// <summary>
    /// Enumerator
    /// </summary>
    /// <returns>Controller IEnumerator</returns>
    public IEnumerator GetEnumerator()
    {
      return controllers.Values.GetEnumerator();
    }
    /// <summary>
    /// This is a separate iterator, so the values are yielded through the IController interface.
    /// </summary>
    IEnumerator<IController> IEnumerable<IController>.GetEnumerator()
    {
      foreach (Controller c in controllers.Values)
        yield return c;
    }

    IEnumerator<Controller> IEnumerable<Controller>.GetEnumerator()
    {
      return controllers.Values.GetEnumerator();
    }

    IController IControllers.this[string id]
    {
      get
      {
        foreach (IController c in controllers.Values)
        {
          // The == comparison is ordinal and case-sensitive. The first controller whose ID matches
          // is returned.
          if (c.ID == id)
            return c;
        }
        throw new IOItemNotFoundException("controller");
      }
    }
  }
}
/// \}
/// \}
