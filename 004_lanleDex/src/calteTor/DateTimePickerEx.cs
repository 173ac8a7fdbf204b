/*
 * Extends a DateTimePicker so that dates in BoldedDates appear bold in its drop-down month
 * calendar. When the handle is created, the picker asks the control to give its calendar the
 * day-state and no-selection-change-on-navigation styles. When the drop-down opens, it sets those
 * bits on the calendar window if the day-state bit is missing. When the calendar then asks for day
 * states, WndProc fills a pinned array with one bitmask per month and writes the array's address
 * back into the notification.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace calteTor
{
    class DateTimePickerEx : DateTimePicker
    {
        [StructLayout(LayoutKind.Sequential)]
        struct NMHDR
        {
            public IntPtr hwndFrom;
            public IntPtr idFrom;
            public uint code;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;

            public DateTime ToDateTime()
            {
                return new DateTime(wYear, wMonth, wDay, wHour, wMinute, wSecond, wMilliseconds);
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct NMDAYSTATE
        {
            public NMHDR nmhdr;
            public SYSTEMTIME stStart;
            public int cDayState;
            public IntPtr prgDayState;
        }

        private const int WM_NOTIFY = 0x4E;
        private const int WM_USER = 0x0400;
        private const int WM_REFLECT = WM_USER + 0x1C00;

        private const int MCS_DAYSTATE = 0x0001;
        private const int MCS_NOSELCHANGEONNAV = 0x0100;

        private const uint MCN_FIRST = unchecked((uint)(0U-750U));
        private const uint MCN_GETDAYSTATE = MCN_FIRST + 3;
        private const uint DTN_FIRST = unchecked((uint)(0U-760U));
        private const uint DTN_DROPDOWN = DTN_FIRST + 6;

        private const int DTM_FIRST = 0x1000;
        private const int DTM_GETMONTHCAL = DTM_FIRST + 8;
        private const int DTM_SETMCSTYLE = DTM_FIRST + 11;
        private const int DTM_GETMCSTYLE = DTM_FIRST + 12;
        private const int GWL_STYLE = (-16);

        /// <summary>
        /// Holds one mask per requested month, with bit n-1 set when day n is bold; the index for a
        /// month runs up to cDayState-1, so a request must cover at most three months to stay
        /// inside these three slots.
        /// </summary>
        private uint[] dayStates = new uint[3];
        /// <summary>
        /// Pinned in the constructor so the address handed to the calendar stays fixed while native
        /// code reads the masks.
        /// </summary>
        private GCHandle dayStatesPin;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public DateTimePickerEx()
        {
            dayStatesPin = GCHandle.Alloc(dayStates, GCHandleType.Pinned);
        }

        /// <summary>
        /// WndProc matches entries with exact DateTime equality against midnight values, so an
        /// entry with a nonzero time of day is never shown bold.
        /// </summary>
        private DateTime[] boldedDates = new DateTime[0];

        public DateTime[] BoldedDates
        {
            get { return this.boldedDates; }
            set { this.boldedDates = value; }
        }
        public void AddBoldedDate(DateTime date)
        {
            throw new Exception("Not yet supported.");
        }

        public void RemoveAllBoldedDates()
        {
            this.boldedDates = new DateTime[0];
        }

        public void RemoveBoldedDate(DateTime date)
        {
            throw new Exception("Not yet supported.");
        }


        protected override void OnHandleCreated(EventArgs e)
        {
            // Reads the current calendar style and adds both flags, then calls base so the style
            // is already set when handle-created handlers run.
            int style = (int)User32.SendMessage(this.Handle, DTM_GETMCSTYLE, IntPtr.Zero, IntPtr.Zero);
            style |= MCS_DAYSTATE | MCS_NOSELCHANGEONNAV;
            User32.SendMessage(this.Handle, DTM_SETMCSTYLE, IntPtr.Zero, (IntPtr)style);
            
            base.OnHandleCreated(e);
        }

        protected override void WndProc(ref Message m)
        {
            // Accepts both the plain WM_NOTIFY and its reflected form.
            if (m.Msg == WM_NOTIFY || m.Msg == WM_REFLECT+WM_NOTIFY)
            {
                NMHDR hdr = (NMHDR)m.GetLParam(typeof(NMHDR));
                switch (hdr.code)
                {
                    case DTN_DROPDOWN:
                        // The drop-down calendar is a separate window, so its style is read and
                        // written through its own handle.
                        IntPtr monthCal = User32.SendMessage(m.HWnd, DTM_GETMONTHCAL, IntPtr.Zero, IntPtr.Zero);
                        int style = GetWindowLong(monthCal, GWL_STYLE);
                        if ((style & MCS_DAYSTATE) == 0)
                        {
                            style |= MCS_DAYSTATE | MCS_NOSELCHANGEONNAV;
                            SetWindowLong(monthCal, GWL_STYLE, style);
                            style = GetWindowLong(monthCal, GWL_STYLE);
                        }
                        break;
                    case MCN_GETDAYSTATE:
                        NMDAYSTATE dayState = (NMDAYSTATE)m.GetLParam(typeof(NMDAYSTATE));
                        // Clears the masks so bits from months shown earlier don't carry into this
                        // answer.
                        for (int i = 0; i < dayStates.Length; i++)
                            dayStates[i] = 0;
                        DateTime monthStart = dayState.stStart.ToDateTime().Date;
                        // cDayState months starting at stStart; for example a start of March 1
                        // with three months gives an end of June 1, the first day after them.
                        DateTime monthEnd = monthStart.AddMonths(dayState.cDayState);
                        for (DateTime date = monthStart; date < monthEnd; date = date.AddDays(1))
                        {
                            if (Array.IndexOf(boldedDates, date) >= 0)
                            {
                                // Turns the month into an offset from the first requested month,
                                // wrapping across a year end; for example, a November start with a
                                // bolded January 5 gives 1 - 11 = -10, then 2, so bit 4 (value 16)
                                // is set in the third slot.
                                int index = date.Month - monthStart.Month;
                                if (index < 0)
                                    index += 12;
                                dayStates[index] |= (uint)(1 << (date.Day - 1));
                            }
                        }
                        // Points the notification at the pinned masks and copies the struct back
                        // into LParam so the calendar reads them, then returns without
                        // base.WndProc.
                        dayState.prgDayState = dayStatesPin.AddrOfPinnedObject();
                        Marshal.StructureToPtr(dayState, m.LParam, false);
                        return;

                }
            }

            base.WndProc(ref m);
        }


    }
}
