/*
 * Managed layout of the Video for Windows ICINFO structure, which describes an installed
 * compressor. fccType and fccHandler are four-character codes, and the Unicode char set marshals
 * the name fields as wide-character arrays of 16, 128 and 128 characters.
 */
using System;
using System.Runtime.InteropServices;

namespace lanleDex.Playback.Viewer
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct ICINFO
    {
        public int dwSize;
        public Int32 fccType;
        public Int32 fccHandler;
        public Int32 dwFlags;
        public Int32 dwVersion;
        public Int32 dwVersionICM;
        [MarshalAs(UnmanagedType.ByValTStr,
            SizeConst = 16)]
        public string szName;
        [MarshalAs(UnmanagedType.ByValTStr,
            SizeConst = 128)]
        public string szDescription;
        [MarshalAs(UnmanagedType.ByValTStr,
            SizeConst = 128)]
        public string szDriver;
    }
}
