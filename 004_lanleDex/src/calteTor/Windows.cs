/*
 * Thin wrappers over user32. DragWindow releases mouse capture and then posts a non-client button
 * press carrying the given hit-test code. AttachWindows and DetachWindows join or split the input
 * state of the calling thread and the window's thread.
 */
using System;
using System.Windows.Forms;

namespace calteTor
{
	static class Windows
	{
		internal static void DragWindow(IntPtr handle, int dragType)
		{
			// Capture is released first so the posted press is not routed to the control that
			// currently holds the mouse.
			User32.ReleaseCapture();
			User32.PostMessage(handle, (uint)User32.MSG.WM_NCLBUTTONDOWN, (IntPtr)dragType, IntPtr.Zero);
		}

		static void AttachWindows(IntPtr window, bool attach)
		{
			uint windowThread = User32.GetWindowThreadProcessId(window, IntPtr.Zero);
			User32.AttachThreadInput(windowThread, (uint)AppDomain.GetCurrentThreadId(), attach);
		}

		internal static void AttachWindows(IntPtr window)
		{
			AttachWindows(window, true);
		}

		internal static void DetachWindows(IntPtr window)
		{
			AttachWindows(window, false);
		}
	}
}
