/*
 * A 16x16 grip control, anchored bottom-right, that paints a size grip. On mouse press it finds
 * the nearest enclosing Form and passes its handle to Windows.DragWindow, so the window is resized
 * by the system's own drag. Its nested Designer lets the grip be moved but not resized on the
 * design surface, and keeps it out of snap lines.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace calteTor
{
	[System.ComponentModel.Designer(typeof(SizeHandle.Designer))]
	class SizeHandle : Control
	{
		public SizeHandle()
			: base()
		{
			Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			Cursor = Cursors.SizeNWSE;

			// Keeps the 16x16 size fixed when the form auto-scales, and keeps the grip out of tab
			// focus.
			SetStyle(ControlStyles.FixedWidth | ControlStyles.FixedHeight, true);
			SetStyle(ControlStyles.Selectable, false);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle Rect = ClientRectangle;
			// Grows the drawing area by one pixel at the top and one at the bottom before the grip
			// is drawn.
			Rect.Inflate(0, 1);
			ControlPaint.DrawSizeGrip(e.Graphics, BackColor, Rect);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Control FirstParentForm = Parent;
			// The grip must sit inside a Form; the loop climbs Parent links until it reaches one.
			while (!(FirstParentForm is Form))
				FirstParentForm = FirstParentForm.Parent;
			// 17 is sent as the hit-test code of WM_NCLBUTTONDOWN, so the system handles the press
			// as a press on that part of the frame.
			Windows.DragWindow(FirstParentForm.Handle, 17);
		}

		protected override Size DefaultSize
		{
			get { return new Size(16, 16); }
		}

		protected override Cursor DefaultCursor
		{
			get { return Cursors.SizeNWSE; }
		}

		protected override bool CanEnableIme
		{
			get { return false; }
		}

		internal class Designer : ControlDesigner
		{
			public Designer() { }

			public override SelectionRules SelectionRules
			{
				get { return SelectionRules.Moveable; }
			}

			public override bool ParticipatesWithSnapLines
			{
				get { return false; }
			}
		}
	}
}
