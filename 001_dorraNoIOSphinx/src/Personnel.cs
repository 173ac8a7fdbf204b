/*
 * Personnel fetches one person's record from the client by ID and exposes the ID and a display
 * name. The constructor requests the range from personnelID to personnelID and unpacks the
 * returned bytes with DelphiArrays.ExtractItems. It loads the first item, so an empty result
 * throws IndexOutOfRangeException, which Event.PersonnelName catches. Name joins first and last
 * names with a space, or returns whichever one is non-empty.
 */
using System.Data.OleDb;
using System.Runtime.InteropServices;
using SphinxOPCClientXControl1;

namespace dorraNo.IO.Sphinx
{
    [ComVisible(true)]
    class Personnel
    {
        private Sphinx parent;

        private PersonnelInfo info;

        internal Personnel(Sphinx parent, int personnelID)
        {
            System.Diagnostics.Trace.WriteLine("Creating Personnel from ID of " + personnelID);

            this.parent = parent;

            byte[] personnel = (byte[]) this.parent.Client.GetUserInfos(personnelID, personnelID, false);
            // The count passed is the byte length over 100; ExtractItems further caps it at the
            // items that fit by PersonnelInfo's marshalled size.
            object[] personnelArray = DelphiArrays.ExtractItems(personnel, personnel.Length / 100, typeof(PersonnelInfo)).ToArray();

            Load((PersonnelInfo) personnelArray[0]);
        }

        internal void Load(PersonnelInfo info)
        {
            System.Diagnostics.Trace.WriteLine("Loading Personnel from client");
            this.info = info;
        }

        internal void Load(OleDbDataReader reader)
        {
            System.Diagnostics.Trace.WriteLine("Loading Personnel from database");
        }

        public int ID
        {
            get { return info.PersonnelID; }
        }

        public string Name
        {
            get
            {
                if (info.FirstName != "" && info.LastName != "")
                    return info.FirstName + " " + info.LastName;
                else if (info.FirstName != "")
                    return info.FirstName;
                else if (info.LastName != "")
                    return info.LastName;
                else
                    return "";
            }
        }
    }
}
