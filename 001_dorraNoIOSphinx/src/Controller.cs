/*
 * Controller wraps one controller record, filled either from a ControllerInfo the client supplies
 * or from a database row, and exposes its fields through IController. Both constructors store the
 * owning Sphinx and then call Load, which replaces info and calls Update. Update refreshes the
 * Dots collection only if it has already been created, so loads before the first read of Dots do
 * no further work. Dots is built lazily with the parent and this controller, and
 * IController.Devices returns that same instance.
 */
using System;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using SphinxOPCClientXControl1;

namespace dorraNo.IO.Sphinx
{
    [ComVisible(true)]
    public class Controller : IController
    {
        /// <summary>
        /// Handed to the Dots collection when it is first created; nothing else here reads it.
        /// </summary>
        private Sphinx parent;

        private ControllerInfo info;

        /// <summary>
        /// Null until Dots is first read; Update skips the refresh while it is null.
        /// </summary>
        private Dots dots;

        internal Controller(Sphinx parent, ControllerInfo info)
        {
            System.Diagnostics.Trace.WriteLine("Creating controller from client");
            this.parent = parent;

            Load(info);
        }

        internal Controller(Sphinx parent, OleDbDataReader reader)
        {
            System.Diagnostics.Trace.WriteLine("Creating controller from database");
            this.parent = parent;

            Load(reader);
        }

        internal void Load(ControllerInfo info)
        {
            System.Diagnostics.Trace.WriteLine("Loading controller from client");

            this.info = info;

            Update();
        }

        internal void Load(OleDbDataReader reader)
        {
            System.Diagnostics.Trace.WriteLine("Loading controller from database");

            // Replaces info with a new ControllerInfo, so any field not read below keeps its
            // default value.
            info = new ControllerInfo();

            // These are unboxing casts, so a column of another type or a DBNull value throws
            // InvalidCastException.
            info.LineID = (int) reader["LineID"];
            info.DPUID = (int) reader["DPUID"];
            info.DoorCount = (int) reader["DoorCount"];
            info.DPUType = (int) reader["DpuType"];
            info.Model = (string) reader["Model"];
            info.Version = (string) reader["Version"];
            info.Name = (string) reader["DPUName"];
            // The column holds a Boolean while ControllerInfo keeps Connected as a byte, so true
            // is stored as 1 and false as 0.
            info.Connected = (byte) (((Boolean) reader["Connected"]) ? 1 : 0);

            Update();
        }

        public int LineID
        {
            get
            {
                return info.LineID;
            }
        }

        public int DPUID
        {
            get
            {
                return info.DPUID;
            }
        }

        /// <summary>
        /// The DPUID alone as text, e.g. DPUID 7 gives "7"; LineID takes no part in it.
        /// </summary>
        String IController.ID
        {
            get
            {
                return info.DPUID.ToString();
            }
        }

        public DPUTypes Type
        {
            get
            {
                // The stored int is cast without a check, so a number with no named DPUTypes
                // member is passed on as it is.
                return (DPUTypes) info.DPUType;
            }
        }

        public String Model
        {
            get
            {
                return info.Model;
            }
        }

        public String Version
        {
            get
            {
                return info.Version;
            }
        }

        public String Name
        {
            get
            {
                return info.Name;
            }
        }

        internal void Update()
        {
            if (dots != null)
                dots.Update();
        }

        public Dots Dots
        {
            get
            {
                if (dots == null)
                    dots = new Dots(parent, this);

                return dots;
            }
        }

        IDevices IController.Devices
        {
            get
            {
                return Dots;
            }
        }
    }
}
