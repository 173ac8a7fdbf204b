/*
 * Draws a horizontal 24-hour scale. OnPaint spreads 25 hour positions evenly across the client
 * width and labels every fourth hour, or every sixth when the full sample label row is wider than
 * the control. When DrawTicks is set, it also draws short marks at the top edge.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace lanleDex.Playback.Viewer
{
    /// <summary>
    /// Displays 24 hour times from 00:00-24:00
    /// </summary>
    public class TimelineTimes : Control
    {
        private bool drawTicks;

        public TimelineTimes()
        {
            // ResizeRedraw repaints on every resize, since each hour position depends on
            // ClientSize.Width.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.Selectable, false);
        }

        protected override Size DefaultSize
        {
            get
            {
                return new Size(300, 11);
            }
        }

        [Browsable(false)]
        public override Size MinimumSize
        {
            get
            {
                return new Size(0, 11);
            }
        }

        [
        DefaultValue(false),
        Category("Appearance"),
        ]
        public bool DrawTicks
        {
            get { return this.drawTicks; }
            set { this.drawTicks = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Font scaleFont = new Font("Small fonts", 7);
            Brush textBrush = Brushes.Black;
            Pen tickPen = Pens.DarkGray;
            SizeF size = e.Graphics.MeasureString("00:00 04:00 08:00 12:00 16:00 20:00 24:00", scaleFont);
            float textHeight = ClientSize.Height - size.Height + 1;
            // If the seven sample labels don't fit, labels drop to 00, 06, 12, 18 and 24.
            int step = (ClientSize.Width < size.Width) ? 6 : 4;
            for (int i = 0; i <= 24; i++)
            {
                // This keeps a 2 px margin at each end: at width 101 the spacing is 96/24 = 4, so
                // hour 0 sits at x=2 and hour 24 at x=98.
                float tick = (ClientSize.Width - 1 - 4) / 24.0f * i + 2;

                if (this.drawTicks)
                {
                    // Labelled hours get a 1 px mark and the other hours a 4 px mark.
                    if ((i % step) == 0)
                    {
                        e.Graphics.DrawLine(tickPen, new PointF(tick, 0), new PointF(tick, 1));
                    }
                    else
                    {
                        e.Graphics.DrawLine(tickPen, new PointF(tick, 0), new PointF(tick, 4));
                    }
                }

                if ((i % step) == 0)
                {
                    string time = String.Format("{0:D2}:00", i);
                    SizeF tsize = e.Graphics.MeasureString(time, scaleFont);
                    tsize.Width -= 2;

                    PointF loc;

                    // The first label is pinned to the left edge and the last to the right so
                    // neither is clipped; the rest are centred on their tick.
                    if (i == 0)
                    {
                        loc = new PointF(0, textHeight);
                    }
                    else if (i == 24)
                    {
                        loc = new PointF(ClientSize.Width - tsize.Width, textHeight);
                    }
                    else
                    {
                        loc = new PointF(tick - tsize.Width / 2, textHeight);
                    }

                    e.Graphics.DrawString(time, scaleFont, textBrush, loc);
                }
            }
            // The font is created on each paint, so it is disposed here; the stock brush and pen
            // are shared and are left alone.
            scaleFont.Dispose();
        }
    }
}
