using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

namespace lanleDex.Playback
{
	/// <summary>
	/// Plays a recording folder: a sub-folder a day, named yyyy-MM-dd, holding a JPEG a frame
	/// named by its time of day, HHmmssfff.jpg, or HHmmssfffm.jpg for a frame recorded on
	/// motion; optionally tripwire.txt, a crossing a line as HH:mm:ss.fff, and WAV clips named like
	/// the frames, their sound starting at that time.
	/// </summary>
	public class Classic : Playback
	{
		private readonly string folder;

		public Classic(string folder)
		{
			this.folder = folder;
		}

		public override PlaybackCapabilities Capabilities
		{
			get
			{
				return PlaybackCapabilities.Forward | PlaybackCapabilities.Backward | PlaybackCapabilities.ExactFrame |
					PlaybackCapabilities.MultiplePlayback | PlaybackCapabilities.AlarmOnlyPlayback | PlaybackCapabilities.Enhancement |
					PlaybackCapabilities.VideoSequence | (Clips.Count > 0 ? PlaybackCapabilities.Audio : PlaybackCapabilities.None);
			}
		}

		public override IEnumerable<DateTime> AvailableDates
		{
			get
			{
				if (!Directory.Exists(folder))
					return new DateTime[0];
				return Directory.GetDirectories(folder)
					.Select(day => DateTime.TryParseExact(Path.GetFileName(day), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : DateTime.MinValue)
					.Where(date => date != DateTime.MinValue).OrderBy(date => date).ToList();
			}
		}

		internal override List<Frame> ReadDay(DateTime date)
		{
			return Files(date, "*.jpg");
		}

		internal override DateTime[] ReadTripwire(DateTime date)
		{
			string file = Path.Combine(Day(date), "tripwire.txt");
			if (!File.Exists(file))
				return new DateTime[0];
			return Crossings(date, File.ReadAllLines(file));
		}

		internal override List<Frame> ReadClips(DateTime date)
		{
			return Files(date, "*.wav");
		}

		internal override Bitmap ReadFrame(Frame frame, bool followsOn)
		{
			return Decode(File.ReadAllBytes(frame.Location));
		}

		private string Day(DateTime date)
		{
			return Path.Combine(folder, date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The day's files of the pattern whose names are times of day, in time order.
		/// </summary>
		private List<Frame> Files(DateTime date, string pattern)
		{
			if (!Directory.Exists(Day(date)))
				return new List<Frame>();
			return Directory.GetFiles(Day(date), pattern).Select(file => Named(date, Path.GetFileNameWithoutExtension(file), file))
				.Where(frame => frame != null).OrderBy(frame => frame.Time).ToList();
		}
	}

	/// <summary>
	/// Plays one source's recording, kept in the store folder under the source's name.
	/// </summary>
	public class ImgSource : Classic
	{
		public ImgSource(string folder, string source)
			: base(Path.Combine(folder, source))
		{
		}
	}
}
