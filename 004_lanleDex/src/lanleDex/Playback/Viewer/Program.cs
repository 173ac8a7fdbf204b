/*
 * Entry point of the playback viewer. It turns the command line into a list of PlaybackInfo
 * sources plus global options: the date to load, forced sync and a console handle. It then opens a
 * SyncPlaybackWindow when sync is forced or there are several sources, a PlaybackWindow for
 * exactly one source, and otherwise exits with code 2. Each PlaybackInfo later builds its Playback
 * through CreatePlayback, and LoadRequestedDate applies the parsed date option.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;

using calteTor;

namespace lanleDex.Playback.Viewer
{
	static class Program
	{
		/// <summary>
		/// Filled in command-line order by ProcessCommandLine.
		/// </summary>
		public static List<PlaybackInfo> Info = new List<PlaybackInfo>();
		public static LoadDateValues LoadDate = LoadDateValues.Specific;
		/// <summary>
		/// Used only when LoadDate is Specific. It stays today unless /d gives a date.
		/// </summary>
		public static DateTime LoadDateRequested = DateTime.Today;
		public static bool ForceSync = false;
		/// <summary>
		/// Stays zero unless /c supplies a handle.
		/// </summary>
		public static IntPtr ConsoleHandle = IntPtr.Zero;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		public static int Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			ToolStripManager.RenderMode = ToolStripManagerRenderMode.System;

			// Exit code 1 covers both a parse error and the /? help text.
			if (!ProcessCommandLine()) return 1;

			// With /m the sync window opens even when no source was given.
			if (ForceSync || Info.Count > 1)
			{
				Application.Run(new SyncPlaybackWindow());
			}
			else if (Info.Count == 1)
			{
				Application.Run(new PlaybackWindow());
			}
			else
			{
				MessageBox.Show("You must specify at least one playback type.");
				return 2;
			}

			return 0;
		}

		/// <summary>
		/// args[0] is the program path and is skipped. A feed pair (/f id name) attaches to a
		/// source in either order. Given before a source, it is held and consumed by the next /s,
		/// /o, /p or /r. Given after a source that took no feed, it is applied to that source.
		/// Example: "-p A -f 1 cam" sets the feed on source A via the pending source, while "-f 1
		/// cam -p A" stores the pair until -p consumes it.
		/// </summary>
		private static bool ProcessCommandLine()
		{
			PlaybackInfo pendingPlaybackInfo = null;
			string pendingFeedID = String.Empty;
			string pendingFeedName = String.Empty;

			string[] args = CommandLine.ParseCommand(System.Environment.CommandLine);
			for (int a = 1; a < args.Length; a++)
			{
				string arg = args[a];

				switch (args[a])
				{
					case "": break;
					case "/f": case "-f":
						// Both following tokens must exist: with a at index 3 the array needs more
						// than 5 entries.
						if (args.Length <= a + 2)
						{
							MessageBox.Show("You need to specify both a feed ID and a name.");
							return false;
						}

						if (pendingPlaybackInfo != null)
						{
							pendingPlaybackInfo.FeedID = args[a + 1];
							pendingPlaybackInfo.FeedName = args[a + 2];
							pendingPlaybackInfo = null;
						}
						else
						{
							pendingFeedID = args[a + 1];
							pendingFeedName = args[a + 2];
						}

						// Skips the two value tokens just consumed.
						a += 2;
						break;
					case "/s": case "-s":
						if (args.Length <= a + 2)
						{
							MessageBox.Show("You need to specify both a playback source type and a folder.");
							return false;
						}

						// The two tokens are stored in the order given and later passed in that
						// order to ImgSource.
						pendingPlaybackInfo = new PlaybackInfo(PlaybackInfoType.Source, new string[] { args[a + 1], args[a + 2] });
						Info.Add(pendingPlaybackInfo);
						if (pendingFeedID != String.Empty && pendingFeedName != String.Empty)
						{
							pendingPlaybackInfo.FeedID = pendingFeedID;
							pendingPlaybackInfo.FeedName = pendingFeedName;
							pendingPlaybackInfo = null;
							pendingFeedID = pendingFeedName = String.Empty;
						}
						a += 2;
						break;
					case "/o": case "-o":
						// /o is only accepted while no source has been added yet. Later sources
						// are not checked against it.
						if (Info.Count > 0)
						{
							MessageBox.Show("You can only specify one classic playback type.");
							return false;
						}

						if (args.Length <= a + 1)
						{
							MessageBox.Show("You need to specify a folder to playback.");
							return false;
						}

						pendingPlaybackInfo = new PlaybackInfo(PlaybackInfoType.Classic, new string[] { args[a + 1] });
						Info.Add(pendingPlaybackInfo);
						if (pendingFeedID != String.Empty && pendingFeedName != String.Empty)
						{
							pendingPlaybackInfo.FeedID = pendingFeedID;
							pendingPlaybackInfo.FeedName = pendingFeedName;
							pendingPlaybackInfo = null;
							pendingFeedID = pendingFeedName = String.Empty;
						}
						a++;
						break;
					case "/p": case "-p":
						if (args.Length <= a + 1)
						{
							MessageBox.Show("You need to specify a folder to playback.");
							return false;
						}

						pendingPlaybackInfo = new PlaybackInfo(PlaybackInfoType.Auto, new string[] { args[a + 1] });
						Info.Add(pendingPlaybackInfo);
						if (pendingFeedID != String.Empty && pendingFeedName != String.Empty)
						{
							pendingPlaybackInfo.FeedID = pendingFeedID;
							pendingPlaybackInfo.FeedName = pendingFeedName;
							pendingPlaybackInfo = null;
							pendingFeedID = pendingFeedName = String.Empty;
						}

						a++;
						break;
					case "/r": case "-r":
						if (Info.Count > 0)
						{
							MessageBox.Show("You can only specify one remote playback type.");
							return false;
						}

						if (args.Length <= a + 1)
						{
							MessageBox.Show("You need to specify a remote URL.");
							return false;
						}

						RemotePlaybackStreamType streamType = RemotePlaybackStreamType.MJPEG;
						bool pendingStreamtype = false;
						// The stream type is optional. A third token counts only if it does not
						// start with '-' or '/'. Example: "-r url -m" keeps MJPEG, advances one
						// token, and -m is then read as its own switch. A non-switch token that is
						// not an enum name, compared case-insensitively, is rejected.
						if (args.Length > a + 2 && !IsParameter(args[a + 2]))
						{
							try
							{
								streamType = (RemotePlaybackStreamType)Enum.Parse(typeof(RemotePlaybackStreamType), args[a + 2], true);
								pendingStreamtype = true;
							}
							catch (ArgumentException)
							{
								MessageBox.Show("Invalid remote stream type.");
								return false;
							}
						}

						// The stream type is stored as its enum name and parsed back in
						// CreatePlayback.
						pendingPlaybackInfo = new PlaybackInfo(PlaybackInfoType.Remote, new string[] { args[a + 1], streamType.ToString() });
						Info.Add(pendingPlaybackInfo);
						if (pendingFeedID != String.Empty && pendingFeedName != String.Empty)
						{
							pendingPlaybackInfo.FeedID = pendingFeedID;
							pendingPlaybackInfo.FeedName = pendingFeedName;
							pendingPlaybackInfo = null;
							pendingFeedID = pendingFeedName = String.Empty;
						}

						a += pendingStreamtype ? 2 : 1;
						break;
					case "/m": case "-m":
						ForceSync = true;
						break;
					case "/c": case "-c":
						int consoleHandle;
						// The handle is read as a signed decimal 32-bit integer.
						if (args.Length <= a + 1 || !Int32.TryParse(args[a + 1], out consoleHandle))
						{
							MessageBox.Show("You need to specify a console window handle.");
							return false;
						}
						ConsoleHandle = (IntPtr)consoleHandle;
						a++;
						break;
					case "/d": case "-d":
						if (args.Length <= a + 1)
						{
							MessageBox.Show("You need to specify a date to load.");
							return false;
						}

						// ++a consumes the value token before it is matched. The keywords are
						// matched case-sensitively.
						switch (args[++a])
						{
							case "earliest": case "oldest": case "first": LoadDate = LoadDateValues.First; break;
							case "latest": case "newest": case "last": LoadDate = LoadDateValues.Last; break;
							default:
								// Any other text must parse as a date. On failure the method
								// returns false and Main exits.
								if (!DateTime.TryParse(args[a], out LoadDateRequested))
								{
									MessageBox.Show("The date to load must be a recognisable date format.");
									return false;
								}
								LoadDate = LoadDateValues.Specific;
								break;
						}

						break;
					case "/?": case "-?":
						MessageBox.Show(
							"Playback.exe [/c hwnd] [/m] [/d oldest|newest|date] {[/p folder]|[/s folder source]|[/r baseurl [mjpeg|jpeg|h264]]|[/o folder] /f feedid name}"
						);
						return false;
					default:
						MessageBox.Show("Invalid parameter: " + arg);
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Loads the date that the command line asks for.
		/// </summary>
		public static void LoadRequestedDate(Playback playback)
		{
			// First takes index 0 and Last the final index of AvailableDates as enumerated. With
			// no dates, both fall through to LoadDateRequested.
			List<DateTime> dates = new List<DateTime>(playback.AvailableDates);
			if (LoadDate == LoadDateValues.First && dates.Count >= 1)
				playback.Load(dates[0]);
			else if (LoadDate == LoadDateValues.Last && dates.Count >= 1)
				playback.Load(dates[dates.Count - 1]);
			else
				// the date may not be valid, but the playback object will handle that
				playback.Load(LoadDateRequested);
		}

		/// <summary>
		/// A token counts as a switch when it starts with '-' or '/'.
		/// </summary>
		private static bool IsParameter(string argument)
		{
			return argument.StartsWith("-") || argument.StartsWith("/");
		}
	}

	public enum LoadDateValues
	{
		Specific,
		First,
		Last,
	}

	public enum PlaybackInfoType
	{
		Auto,
		Source,
		Classic,
		Remote,
	}

	/// <summary>
	/// One playback source from the command line. What Params holds depends on Type: one folder for
	/// Auto and Classic, two tokens for Source, and a URL plus a stream-type name for Remote.
	/// </summary>
	class PlaybackInfo
	{
		public readonly PlaybackInfoType Type;
		public readonly string[] Params;

		/// <summary>
		/// Empty until a /f pair is matched with this source.
		/// </summary>
		public string FeedID = String.Empty;
		public string FeedName = String.Empty;

		public PlaybackInfo(PlaybackInfoType type, params string[] parameters)
		{
			this.Type = type;
			this.Params = parameters;
		}

		/// <summary>
		/// The playback of this source.
		/// </summary>
		public Playback CreatePlayback()
		{
			switch (Type)
			{
				case PlaybackInfoType.Auto:
					return Playback.GetPlaybackObject(Params[0]);
				case PlaybackInfoType.Source:
					return new ImgSource(Params[0], Params[1]);
				case PlaybackInfoType.Classic:
					return new Classic(Params[0]);
				default:
					// Remote is the only remaining type, and Params[1] holds the name written
					// during parsing. Only Remote receives FeedID.
					RemotePlaybackStreamType type =
						(RemotePlaybackStreamType)Enum.Parse(typeof(RemotePlaybackStreamType), Params[1]);
					return new Remote(Params[0], FeedID, type);
			}
		}
	}
}
