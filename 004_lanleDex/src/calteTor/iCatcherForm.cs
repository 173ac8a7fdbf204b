namespace calteTor
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	
	/// <summary>
	/// Extends the <seealso cref="Form"/> class with additional functionality.
	/// </summary>
	internal class iCatcherForm : Form
	{
		#region Wire Frame
    	/// <summary>
		/// Specifies the control that will become wireframe.
		/// </summary>
		/// <remarks>
		/// If wireFrameControl is hidden when WireFrame is set to <b>true</b>, the form acts as though no wire frame control has been specified.
		/// </remarks>
    	internal Control WireFrameControl {
    		get { return wireFrameControl; }
    		set { wireFrameControl = value; }
    	}
		#region Private Attribute Definitions
    	private Control wireFrameControl;
		#endregion

		/// <summary>
		/// If true, window has no borders and takes on client area bounds of <seealso cref="WireFrameControl"/>.
		/// </summary>
    	internal virtual bool WireFrame {
    		get { return wireframeMode; }
    		set {
				// With no WireFrameControl the form itself is measured.
				Control control = (wireFrameControl == null ? (Control)this : wireFrameControl);
				if(wireframeMode != value) {
					if(value) {
						// Measured while borders still exist, so the borderless window lands
						// exactly over the control's client area.
						Rectangle rect = control.RectangleToScreen(control.ClientRectangle);
						// Repeating the same value skips this branch, so oldStyle is never
						// overwritten with None.
						oldStyle = FormBorderStyle;
						FormBorderStyle = FormBorderStyle.None;
						if(wireFrameControl != null) {
							hiddenControls.Clear();
							// Only the form's direct children that are showing are hidden and
							// recorded for restoring.
							foreach(Control c in Controls) {
								if(c != wireFrameControl && c.Visible) {
									c.Visible = false;
									hiddenControls.Add(c);
								}
							}
						}
						Bounds = rect;
					} else {
						// While borderless, Bounds is the place the control's client area should
						// keep.
						Rectangle wrect = Bounds;
						FormBorderStyle = oldStyle;
						if(wireFrameControl != null) {
							foreach(Control c in hiddenControls)
								c.Visible = true;
							hiddenControls.Clear();
						}
						Rectangle crect = control.RectangleToScreen(control.ClientRectangle);
						// Grows and shifts the window by the offset between that place and the
						// control's new client area. Example: Location.X 100, crect.X 108, wrect.X
						// 100 gives X 92.
						Bounds = new Rectangle(Location.X + wrect.X - crect.X,
							Location.Y + wrect.Y - crect.Y,
							Size.Width + wrect.Width - crect.Width,
							Size.Height + wrect.Height - crect.Height);
					}
				}
				wireframeMode = value;
    		}
    	}
		#region Private Attribute Definitions
    	private bool wireframeMode;
    	private FormBorderStyle oldStyle;
    	private List<Control> hiddenControls = new List<Control>();
		#endregion
    	#endregion // Wire Frame
    	
    	#region Resizing
    	#region Constants
    	/// <summary>
    	/// Windows sends WM_SIZING repeatedly during a drag. lParam points to the screen drag
    	/// rectangle and wParam holds a WMSZ_* edge. ResizingEdge values must equal these codes,
    	/// because wParam is cast straight to it.
    	/// </summary>
    	const int WM_SIZING = 0x0214;
    	const int WMSZ_BOTTOM = 6;
    	const int WMSZ_BOTTOMLEFT = 7;
    	const int WMSZ_BOTTOMRIGHT = 8;
    	const int WMSZ_LEFT = 1;
    	const int WMSZ_RIGHT = 2;
    	const int WMSZ_TOP = 3;
    	const int WMSZ_TOPLEFT = 4;
    	const int WMSZ_TOPRIGHT = 5;
    	#endregion
    	
		/// <summary>
		/// Raised while form is resizing.
		/// </summary>
    	public event EventHandler<ResizingEventArgs> Resizing;
		/// <summary>
		/// Raised while form is resizing.
		/// </summary>
		protected virtual void OnResizing(ResizingEventArgs e) {
			// Runs before subscribers, so handlers see and can further change the corrected
			// bounds.
			AspectRatioOnResizing(e);
			if(Resizing != null)
				Resizing(this, e);
		}
		
		private bool ProcessResizing(ref Message m) {
			RECT rc = (RECT) m.GetLParam(typeof(RECT));
			Rectangle rect = new Rectangle(rc.left, rc.top, rc.right - rc.left, rc.bottom - rc.top);
			ResizingEventArgs e = new ResizingEventArgs(rect, (ResizingEdge) (int) m.WParam);
			OnResizing(e);
			if(e.BoundsChanged) {
				rc.left = e.Bounds.Left;
				rc.top = e.Bounds.Top;
				rc.right = e.Bounds.Right;
				rc.bottom = e.Bounds.Bottom;
				// Writing back and returning TRUE makes Windows use the changed rectangle.
				// Returning early also skips base.WndProc.
				Marshal.StructureToPtr(rc, m.LParam, false);
				m.Result = (IntPtr) 1;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Should the form proportions be maintained while resizing?
		/// </summary>
    	[DefaultValue(false)][Category("Behavior")]
    	public virtual bool PreserveAspectRatio {
    		get { return preserveAspectRatio; }
    		set {
    			preserveAspectRatio = value;
    		}
    	}
		#region Private Attribute Definitions
    	private bool preserveAspectRatio;
		#endregion
    	/// <summary>
    	/// The function that determines the maintained proportion of the form.
    	/// </summary>
    	/// <remarks>
    	/// When <see cref="PreserveAspectRatio"/> is set to <b>true</b> and this property is set, the form proportions are maintained at the user-specified ratio.
    	/// For example, if <b>1.777</b> is set while the form is resizing, the form height is automatically adjusted to 9/16 of its width.
    	/// Value must be positive.
    	/// </remarks>
    	[Category("Behavior")][DefaultValue(1)]
    	public virtual float AspectRatio {
    		get { return aspectRatio; }
    		set {
    			aspectRatio = value;
    		}
    	}
		#region Private Attribute Definitions
    	private float aspectRatio = 1;
		#endregion
    	/// <summary>
    	/// The control on which the aspect ratio is defined.
    	/// </summary>
    	[Category("Behavior")]
    	public virtual Control AspectRatioControl {
    		get { return aspectRatioControl; }
    		set {
    			aspectRatioControl = value;
    		}
    	}
		#region Private Attribute Definitions
    	private Control aspectRatioControl;
    	private Rectangle controlRect;
    	private Rectangle windowRect;
		#endregion
    	
    	protected override void OnResizeBegin(EventArgs e) {
			if(PreserveAspectRatio && AspectRatioControl != null) {
				// Snapshot taken once per drag, so the window-to-control size difference stays
				// fixed while dragging.
				controlRect = aspectRatioControl.RectangleToScreen(aspectRatioControl.ClientRectangle);
				windowRect = Bounds;
			}
			base.OnResizeBegin(e);
    	}
    	
    	/// <summary>
    	/// AspectRatio is height over width and must be positive. Example: window 820x640, control
    	/// 800x600, ratio 0.75, drag right to 1020x640. The control becomes 1000x750 and the window
    	/// 1020x790.
    	/// </summary>
    	protected virtual void AspectRatioOnResizing(ResizingEventArgs e) {
			if(PreserveAspectRatio && AspectRatioControl != null) {
				Rectangle rect = e.Bounds;
				int cDiff = windowRect.Width - controlRect.Width;
				int cDiff2 = windowRect.Height - controlRect.Height;
				Size sizeA = new Size(e.Bounds.Width - cDiff, e.Bounds.Height - cDiff2) , sizeB = sizeA, sizeDiff;
				if(e.Edge == ResizingEdge.Top || e.Edge == ResizingEdge.Bottom)
					sizeB.Width = (int) (sizeB.Height / AspectRatio);
				else
					sizeB.Height = (int) (sizeB.Width * AspectRatio);
				sizeDiff = sizeB - sizeA;
				rect.Width += sizeDiff.Width;
				rect.Height += sizeDiff.Height;
				// Top edges keep the bottom fixed by moving the top up by the height change.
				if(e.Edge == ResizingEdge.Top || e.Edge == ResizingEdge.TopLeft || e.Edge == ResizingEdge.TopRight)
					rect.Offset(0, 0 - sizeDiff.Height);
				// Only width is clamped to MinimumSize.
				if(rect.Width < MinimumSize.Width)
					rect.Width = MinimumSize.Width;
				e.Bounds = rect;
				e.BoundsChanged = true;
			}
    	}
    	#endregion
    	
    	protected override void WndProc(ref Message m) {
    		switch(m.Msg) {
    			case WM_SIZING:
    				if(ProcessResizing(ref m)) return;
    				break;
    		}
    		base.WndProc(ref m);
    	}
	}
}
