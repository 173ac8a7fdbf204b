/*
 * Sequential-layout rectangle of four edge coordinates, filled by native calls such as
 * DwmGetWindowAttribute.
 */
using System.Runtime.InteropServices;

namespace calteTor
{
	[StructLayout(LayoutKind.Sequential)]
	struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public override string ToString()
		{
			return string.Format("{0:D}x{1:D}, {2:D}x{3:D}", left, top, right, bottom);
		}
	}
}
