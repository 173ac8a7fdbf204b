using System;
using System.Runtime.InteropServices;

namespace calteTor
{
	/// <summary>
	/// Declarations of the user32.dll calls and values used by the windows and controls.
	/// </summary>
	static class User32
	{
		internal enum MSG : uint
		{
			WM_NCLBUTTONDOWN = 0x00A1
		}

		/// <summary>
		/// Asks a trackbar for the x position of a tick, by its index among the interior ticks.
		/// </summary>
		internal const int TBM_GETTICPOS = 0x0400 + 15;

		/// <summary>
		/// The block of data that WM_COPYDATA hands to another window.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct COPYDATASTRUCT
		{
			public UIntPtr dwData;
			public uint cbData;
			public IntPtr lpData;
		}

		[DllImport("user32.dll")]
		internal static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		internal static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		internal static extern bool ReleaseCapture();

		[DllImport("user32.dll")]
		internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

		[DllImport("user32.dll")]
		internal static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);
	}
}
