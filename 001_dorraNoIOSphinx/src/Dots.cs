using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

using SphinxOPCClientXControl1;

namespace dorraNo.IO.Sphinx
{
	/// <summary>
	/// Provides a read-only IDevices collection of the dots of a controller, loaded from the client or from the database.
	/// </summary>
	[ComVisible(true)]
	public class Dots : IDevices, IEnumerable<IDevice>, IEnumerable<Dot>
	{
		/// <summary>
		/// The owner supplies both the live client and the database connection used as a fallback.
		/// </summary>
		private Sphinx parent;
		private Controller controller;
		/// <summary>
		/// Keyed by DotID, so each dot occurs once and a reload updates the existing Dot object in
		/// place.
		/// </summary>
		private Dictionary<int, Dot> dots = new Dictionary<int, Dot>();

		/// <summary>
		/// Loads the dots at once, so the constructor needs a reachable client or an open database.
		/// </summary>
		internal Dots(Sphinx parent, Controller controller)
		{
			Trace.WriteLine("Creating Dots");
			this.parent = parent;
			this.controller = controller;
			Update();
		}

		/// <summary>
		/// Adds new dots and refreshes known ones, but never removes any; a dot dropped from the
		/// source stays in the collection.
		/// </summary>
		internal void Update()
		{
			SphinxOPCClientX client = parent.Client;
			// The live client is used only while it is logged in; otherwise the database is read.
			if(client != null && client.Logined)
			{
				Trace.WriteLine("Updating dots from the client");
				// The dot array and its count are read in two calls and unpacked together; if the
				// dots change between the calls, only the records that the array holds are read.
				foreach(DotInfo info in DelphiArrays.ExtractItems(client.GetControllerDots(controller.LineID, controller.DPUID), client.GetControllerDotCount(controller.LineID, controller.DPUID), typeof(DotInfo)))
				{
					// Reloading into the existing object keeps references that callers already
					// hold valid.
					if(dots.ContainsKey(info.DotID))
						dots[info.DotID].Load(info);
					else
						dots.Add(info.DotID, new Dot(parent, controller, info));
				}
			}
			else
			{
				Trace.WriteLine("Updating dots from the database");
				// The positional ? parameters are bound in the order they are added, so LineID has
				// to be added before DPUID.
				System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand("Select * From Access_Dots Where LineID=? and DPUID=? Order By DotID", parent.Database);
				command.Parameters.Add(new System.Data.OleDb.OleDbParameter("LineID", System.Data.OleDb.OleDbType.Integer, 0, System.Data.ParameterDirection.Input, false, 0, 0, string.Empty, System.Data.DataRowVersion.Default, controller.LineID));
				command.Parameters.Add(new System.Data.OleDb.OleDbParameter("DPUID", System.Data.OleDb.OleDbType.Integer, 0, System.Data.ParameterDirection.Input, false, 0, 0, string.Empty, System.Data.DataRowVersion.Default, controller.DPUID));
				// If Read or Load throws, the reader is still closed, so the connection is free
				// again.
				System.Data.OleDb.OleDbDataReader reader = command.ExecuteReader();
				try
				{
					while(reader.Read())
					{
						// The cast needs DotID to be stored as a 32-bit integer; any other column type
						// throws InvalidCastException.
						int dotID = (int)reader["DotID"];
						if(dots.ContainsKey(dotID))
							dots[dotID].Load(reader);
						else
							dots.Add(dotID, new Dot(parent, controller, reader));
					}
				}
				finally
				{
					reader.Close();
				}
			}
		}

		public int Count
		{
			get
			{
				// The number of dots loaded so far, including dots that were removed from the
				// source after being loaded.
				return dots.Count;
			}
		}

		public IEnumerator<Dot> GetEnumerator()
		{
			// Dictionary order is not guaranteed, so enumeration need not follow DotID even though
			// the query sorts by it.
			return dots.Values.GetEnumerator();
		}
		System.Collections.Generic.IEnumerator<IDevice> System.Collections.Generic.IEnumerable<IDevice>.GetEnumerator()
		{
			return GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return dots.Values.GetEnumerator();
		}

		System.Collections.IEnumerator IDevices.GetEnumerator()
		{
			return dots.Values.GetEnumerator();
		}

		/// <summary>
		/// String IDs must be decimal integers; int.Parse throws FormatException or
		/// OverflowException before the lookup, not IOItemNotFoundException.
		/// </summary>
		IDevice IDevices.this[string ID]
		{
			get { return this[int.Parse(ID)]; }
		}

		public Dot this[int dotID]
		{
			get
			{
				// A missing key raises KeyNotFoundException, which is turned into the
				// device-not-found error that IDevices callers expect.
				try
				{
					return dots[dotID];
				}
				catch(Exception)
				{
					throw new IOItemNotFoundException("device");
				}
			}
		}
	}
}
