/*
 * Holds a window rectangle measured without the frame margin that DWM draws outside the visible
 * frame. borderWidths records, for each side, how far the Form's bounds reach past the extended
 * frame bounds. Location and Size add those margins back, so the result can be applied to a Form
 * again. Instances can be built from plain numbers, from a Form (measured through AdjustFor), or
 * from a pointer to four consecutive 32-bit integers.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace calteTor
{
	struct WindowPosition
	{
		public int Left;
		public int Top;
		public int Width;
		public int Height;

		/// <summary>
		/// Per-side margin. It stays all zeros unless AdjustFor succeeds.
		/// </summary>
		RECT borderWidths;

		public WindowPosition(int left, int top, int width, int height)
		{
			borderWidths = new RECT();

			this.Left = left;
			this.Top = top;
			this.Width = width;
			this.Height = height;
		}

		public WindowPosition(Point location, Size size)
			: this(location.X, location.Y, size.Width, size.Height)
		{
		}

		public WindowPosition(Form form)
			: this(0, 0, 0, 0)
		{
			// Must run before the reads below, because they subtract the margins it records.
			this.AdjustFor(form);

			// Example: a form at Left 100 with frame.left 107 has a margin of 7, so Left becomes
			// 107; a width of 800 with 7 px on each side gives Width 786.
			this.Left = form.Location.X + borderWidths.left;
			this.Top = form.Location.Y + borderWidths.top;
			this.Width = form.Size.Width - (borderWidths.left + borderWidths.right);
			this.Height = form.Size.Height - (borderWidths.top + borderWidths.bottom);
		}

		public WindowPosition(IntPtr ptr)
			: this(0, 0, 0, 0)
		{
			// Reads left, top, width and height at byte offsets 0, 4, 8 and 12. borderWidths stays
			// zero, so Location and Size return these values unchanged.
			this.Left = Marshal.ReadInt32(ptr);
			this.Top = Marshal.ReadInt32(ptr + 4);
			this.Width = Marshal.ReadInt32(ptr + 8);
			this.Height = Marshal.ReadInt32(ptr + 12);
		}

		public void AdjustFor(Form form)
		{
			RECT frame = new RECT();

			try
			{
				// A nonzero HRESULT leaves the margins at zero.
				if (DwmApi.DwmGetWindowAttribute(form.Handle, DwmApi.DWMWA_EXTENDED_FRAME_BOUNDS, ref frame, Marshal.SizeOf(typeof(RECT))) != 0)
					return;
			}
			catch (Exception e) when (e is System.IO.FileNotFoundException || e is DllNotFoundException || e is EntryPointNotFoundException)
			{
				return;
			}

			this.borderWidths.left = frame.left - form.Left;
			this.borderWidths.top = frame.top - form.Top;

			this.borderWidths.right = form.Right - frame.right;
			this.borderWidths.bottom = form.Bottom - frame.bottom;
		}

		public Point Location
		{
			get
			{
				return new Point(this.Left - borderWidths.left, this.Top - borderWidths.top);
			}
		}

		public Size Size
		{
			get
			{
				// A non-positive width or height yields Size.Empty instead of a padded size.
				if (this.Width <= 0 || this.Height <= 0)
					return Size.Empty;

				return new Size(
					this.Width + (borderWidths.left + borderWidths.right),
					this.Height + (borderWidths.top + borderWidths.bottom)
					);
			}
		}
	}
}
