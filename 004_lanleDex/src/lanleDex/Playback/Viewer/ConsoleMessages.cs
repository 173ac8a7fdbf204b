/*
 * Private window message numbers shared by a console window, this application and its playback and
 * viewer windows. All are offsets from MessageBase.
 */
using System;

namespace lanleDex.Playback.Viewer
{
	static class ConsoleMessages
	{
		public const uint MessageBase = 0x81CC; // WM_APP + 0x1CC
		// Console<->App
		public const uint MessageNotifyNewWindow = MessageBase - 2;
		public const uint MessageNotifyWindowClose = MessageBase - 3;
		public const uint MessageSetPlaybackVisibility = MessageBase + 4;
		// Playback->Viewer
		public const uint MessagePlaybackWindowSetHandle = MessageBase + 0x40;
		public const uint MessagePlaybackWindowSetVisible = MessagePlaybackWindowSetHandle + 1;
		public const uint MessagePlaybackWindowPosition = MessagePlaybackWindowSetVisible + 1;
		/// <summary>
		/// 0x820E + 8 = 0x8216. The gap is used by the viewer-to-playback messages below.
		/// </summary>
		public const uint MessagePlaybackNotifyPosition = MessagePlaybackWindowPosition + 0x08;
		// Viewer->Playback
		public const uint MessagePlaybackZoomWindowOption = MessagePlaybackWindowSetVisible + 2;
		public const uint MessagePlaybackReload = MessagePlaybackZoomWindowOption + 1;
		public const uint MessagePlaybackGotoTime = MessagePlaybackReload + 1;
		public const uint MessagePlaybackSendSettings = MessagePlaybackNotifyPosition + 5;
	}
}
