using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace lanleDex.Playback
{
	/// <summary>
	/// Plays several sources together: its frames are the times of all its sources' frames, and
	/// at each it moves every source to its last frame at or before that time. It has no image
	/// of its own; each source shows its own.
	/// </summary>
	public class SyncPlayback : Playback
	{
		private readonly Playback[] sources;

		public SyncPlayback(IEnumerable<Playback> sources)
		{
			this.sources = sources.ToArray();
		}

		public override PlaybackCapabilities Capabilities
		{
			get
			{
				return PlaybackCapabilities.Forward | PlaybackCapabilities.Backward | PlaybackCapabilities.MultiplePlayback | PlaybackCapabilities.AlarmOnlyPlayback;
			}
		}

		public override IEnumerable<DateTime> AvailableDates
		{
			get { return sources.SelectMany(source => source.AvailableDates).Distinct().OrderBy(date => date).ToList(); }
		}

		internal override List<Frame> ReadDay(DateTime date)
		{
			foreach (Playback source in sources)
				source.Load(date);
			return sources.SelectMany(source => source.Frames).GroupBy(frame => frame.Time)
				.Select(same => new Frame { Time = same.Key, Motion = same.Any(frame => frame.Motion) }).OrderBy(frame => frame.Time).ToList();
		}

		internal override DateTime[] ReadTripwire(DateTime date)
		{
			return sources.SelectMany(source => source.TimelineTripwireData).Distinct().OrderBy(time => time).ToArray();
		}

		internal override List<Frame> ReadClips(DateTime date)
		{
			return new List<Frame>();
		}

		internal override Bitmap ReadFrame(Frame frame, bool followsOn)
		{
			foreach (Playback source in sources)
				source.Time = frame.Time.TimeOfDay;
			return null;
		}

		public override void Dispose()
		{
			base.Dispose();
			foreach (Playback source in sources)
				source.Dispose();
		}
	}
}
