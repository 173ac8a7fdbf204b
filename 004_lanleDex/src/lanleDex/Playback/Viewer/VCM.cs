/*
 * Declares the Windows Video Compression Manager calls in MSVFW32.dll, with the mode, capability,
 * message and error constants used with them. A codec handle comes from ICOpen with an ICMODE
 * value, is used with ICGetInfo or ICSendMessage, and is released with ICClose.
 */
using System;
using System.Runtime.InteropServices;

namespace lanleDex.Playback.Viewer
{
	internal static class VCM
	{
		public const int ICMODE_COMPRESS = 1;
		public const int ICMODE_DECOMPRESS = 2;
		public const int ICMODE_FASTDECOMPRESS = 3;
		public const int ICMODE_QUERY = 4;
		public const int ICMODE_FASTCOMPRESS = 5;
		public const int ICMODE_DRAW = 8;
		/// <summary>
		/// Each VIDCF value is a separate bit, so several can be combined in one flags word.
		/// </summary>
		public const int VIDCF_QUALITY = 1;
		public const int VIDCF_CRUNCH = 2;
		public const int VIDCF_TEMPORAL = 4;
		public const int VIDCF_COMPRESSFRAMES = 8;
		public const int VIDCF_DRAW = 16;
		public const int VIDCF_FASTTEMPORALC = 32;
		public const int VIDCF_FASTTEMPORALD = 128;
		private const int DRV_USER = 16384;
		private const int ICM_RESERVED = 20480;
		private const int ICM_RESERVED_LOW = 20480;
		/// <summary>
		/// ICM message numbers are offsets from ICM_RESERVED, which is DRV_USER plus 4096: 16384 +
		/// 4096 = 20480, so ICM_CONFIGURE is 20480 + 10.
		/// </summary>
		public const int ICM_GETSTATE = 20480;
		public const int ICM_SETSTATE = 20481;
		public const int ICM_CONFIGURE = 20490;
		public const int ICM_ABOUT = 20491;
		public const int ICERR_OK = 0;
		public const int ICERR_UNSUPPORTED = -1;

		[DllImport("MSVFW32.dll", CharSet = CharSet.Ansi)]
		public static extern bool ICInfo(uint fccType, uint fccHandler, ref ICINFO lpicinfo);

		[DllImport("MSVFW32.dll", CharSet = CharSet.Ansi)]
		public static extern IntPtr ICOpen(uint fccType, uint fccHandler, int wMode);

		[DllImport("MSVFW32.dll", CharSet = CharSet.Ansi)]
		public static extern int ICGetInfo(IntPtr hic, ref ICINFO lpicinfo, int cb);

		[DllImport("MSVFW32.dll", CharSet = CharSet.Ansi)]
		public static extern int ICSendMessage(IntPtr hic, uint msg, IntPtr dw1, IntPtr dw2);

		/// <summary>
		/// This overload passes the second message argument as a number rather than a pointer.
		/// </summary>
		[DllImport("MSVFW32.dll", CharSet = CharSet.Ansi)]
		public static extern int ICSendMessage(IntPtr hic, uint msg, IntPtr dw1, Int32 dw2);

		[DllImport("MSVFW32.dll", CharSet = CharSet.Ansi)]
		public static extern int ICClose(IntPtr hic);
	}
}
