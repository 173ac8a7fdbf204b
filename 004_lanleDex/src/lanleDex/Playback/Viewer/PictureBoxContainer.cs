/*
 * Builds click and double-click events from mouse-up timing alone. A mouse-up raises a click
 * unless it comes within the system double-click time of the last click, in which case it raises a
 * double-click. The ourEvent flag lets only these built events through, so the overrides drop the
 * click events the base control raises on its own.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace lanleDex.Playback.Viewer
{
	internal class PictureBoxContainer : System.Windows.Forms.PictureBox
	{
		/// <summary>
		/// Lets other code send a mouse-up through the same timing logic.
		/// </summary>
		internal void FakeMouseUp(MouseEventArgs e)
		{
			this.OnMouseUp(e);
		}

		System.DateTime lastMouseUp = new System.DateTime();
		private bool ourEvent = false;

		protected override void OnMouseUp(MouseEventArgs e)
		{
			this.ourEvent = true;
			System.DateTime curTime = DateTime.Now;
			if(curTime.Subtract( this.lastMouseUp).TotalMilliseconds > SystemInformation.DoubleClickTime )
			{			
				this.lastMouseUp = curTime;			
				this.OnClick(EventArgs.Empty);
				this.OnMouseClick(e);
			}
			else
			{
				// Resets the time so that a third quick mouse-up counts as a new click, not a
				// second double-click.
				this.lastMouseUp = new System.DateTime();
				this.OnDoubleClick(EventArgs.Empty);
				// Click count 2 marks the event as a double-click for handlers.
				this.OnMouseDoubleClick( new MouseEventArgs( e.Button, 2, e.X, e.Y, e.Delta) );
			}

			this.ourEvent = false;
		
			base.OnMouseUp (e);	
			
			
		}

		protected override void OnClick(EventArgs e)
		{
			if(this.ourEvent)
			{
				base.OnClick (e);
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			if(this.ourEvent)
			{
				base.OnMouseClick (e);
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			if(this.ourEvent)
			{
				base.OnDoubleClick (e);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if(this.ourEvent)
			{
				base.OnMouseDoubleClick (e);
			}
		}
	}
}
