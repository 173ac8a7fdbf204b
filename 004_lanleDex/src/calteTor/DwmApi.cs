/*
 * Declares the Desktop Window Manager call that reads a window's extended frame bounds into a
 * RECT.
 */
using System;
using System.Runtime.InteropServices;

namespace calteTor
{
	internal static class DwmApi
	{
		internal const int DWMWA_EXTENDED_FRAME_BOUNDS = 9;

		/// <summary>
		/// cbAttribute takes the size of RECT in bytes; a zero result means success.
		/// </summary>
		[DllImport("Dwmapi.dll")]
		internal static extern uint DwmGetWindowAttribute(IntPtr hwnd, uint dwAttribute, ref RECT pvAttribute, int cbAttribute);
	}
}
