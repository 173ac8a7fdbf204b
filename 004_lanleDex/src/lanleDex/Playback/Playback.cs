using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace lanleDex.Playback
{
	/// <summary>
	/// Plays a recorded day frame by frame, either way, at the recorded pace. The subclasses say
	/// which days there are and read a day's frames, tripwire crossings and sound clips.
	/// </summary>
	public abstract class Playback : IDisposable
	{
		/// <summary>
		/// A recorded frame or sound clip: its time, whether it was recorded on motion, and where
		/// it is kept.
		/// </summary>
		internal class Frame
		{
			public DateTime Time;
			public bool Motion;
			public string Location;
		}

		/// <summary>
		/// The longest wait between two frames in play: a longer gap in the recording is passed
		/// over in this time (at recorded speed).
		/// </summary>
		const double LongestWait = 1000;

		public event EventHandler NewImage;
		public event EventHandler<NewTimeEventArgs> NewTime;
		public event EventHandler<PlayingEventArgs> Playing;
		public event EventHandler<StoppedEventArgs> Stopped;
		public event EventHandler LoadingStarted;
		public event EventHandler LoadingFinished;
		public event EventHandler UpdateTimeline;
		public event EventHandler<PlayExceptionEventArgs> PlayException;

		private readonly Timer timer = new Timer();
		private DateTime date;
		internal List<Frame> Frames = new List<Frame>();
		private DateTime[] tripwire = new DateTime[0];
		internal List<Frame> Clips = new List<Frame>();
		private int current = -1;
		private Bitmap image;
		private bool playing;
		private PlaybackDirection direction;
		private uint loopsPlayed;
		private int speed;
		private bool renderingPaused;
		private Rectangle zoom = Rectangle.Empty;
		private float enhancement = 1f;
		private int brightness;
		private List<int> videoFrames;
		private int videoPosition;
		private readonly List<SoundPlayer> sounds = new List<SoundPlayer>();

		protected Playback()
		{
			timer.Tick += Timer_Tick;
		}

		/// <summary>
		/// The playback that fits the folder: a classic recording when it holds days.
		/// </summary>
		public static Playback GetPlaybackObject(string folder)
		{
			var classic = new Classic(folder);
			if (classic.AvailableDates.Any())
				return classic;
			throw new PlaybackException("There is no recording to play in " + folder + ": it holds no day folders named yyyy-MM-dd.");
		}

		public abstract PlaybackCapabilities Capabilities { get; }

		public PlaybackControls Controls
		{
			get
			{
				return PlaybackControls.EndBackwards | PlaybackControls.StepBackwards | PlaybackControls.PlayBackwards | PlaybackControls.PlayStop |
					PlaybackControls.PlayForwards | PlaybackControls.StepForwards | PlaybackControls.EndForwards;
			}
		}

		public abstract IEnumerable<DateTime> AvailableDates { get; }

		/// <summary>
		/// The day's frames in time order.
		/// </summary>
		internal abstract List<Frame> ReadDay(DateTime date);

		internal abstract DateTime[] ReadTripwire(DateTime date);

		internal abstract List<Frame> ReadClips(DateTime date);

		/// <summary>
		/// The frame's image, or null for a playback without images of its own. followsOn tells
		/// that the frame comes straight after the one read before, going forward.
		/// </summary>
		internal abstract Bitmap ReadFrame(Frame frame, bool followsOn);

		/// <summary>
		/// The frame of a day that a name tells: its time of day, HHmmssfff, with an m after it for
		/// a frame recorded on motion; null for another name.
		/// </summary>
		internal static Frame Named(DateTime date, string name, string location)
		{
			string time = name.TrimEnd('m');
			if (!DateTime.TryParseExact(time, "HHmmssfff", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
				return null;
			return new Frame { Time = date + parsed.TimeOfDay, Motion = time.Length < name.Length, Location = location };
		}

		/// <summary>
		/// A day's tripwire crossings, a line each as HH:mm:ss.fff, in time order.
		/// </summary>
		internal static DateTime[] Crossings(DateTime date, IEnumerable<string> lines)
		{
			return lines.Select(line => line.Trim()).Where(line => line != "")
				.Select(line => date + TimeSpan.ParseExact(line, @"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture)).OrderBy(time => time).ToArray();
		}

		internal static Bitmap Decode(byte[] jpeg)
		{
			using (Image image = Image.FromStream(new MemoryStream(jpeg)))
				return new Bitmap(image);
		}

		/// <summary>
		/// Reads a day and shows its first frame; a day without frames leaves HasImages false.
		/// </summary>
		public void Load(DateTime date)
		{
			Stop();
			LoadingStarted?.Invoke(this, EventArgs.Empty);
			this.date = date.Date;
			Frames = new List<Frame>();
			tripwire = new DateTime[0];
			Clips = new List<Frame>();
			current = -1;
			image = null;
			try
			{
				Frames = ReadDay(this.date);
				tripwire = ReadTripwire(this.date);
				Clips = ReadClips(this.date);
			}
			finally
			{
				LoadingFinished?.Invoke(this, EventArgs.Empty);
				UpdateTimeline?.Invoke(this, EventArgs.Empty);
			}
			int first = Next(-1, PlaybackDirection.Forward);
			if (first >= 0)
				MoveTo(first, false);
		}

		/// <summary>
		/// Reads the day again and goes back to the time it was at.
		/// </summary>
		public void Reload()
		{
			TimeSpan time = FullTime.TimeOfDay;
			bool moved = current >= 0;
			Load(date);
			if (moved)
				Time = time;
		}

		public bool HasImages
		{
			get { return Frames.Count > 0; }
		}

		/// <summary>
		/// The date and time of the frame shown; the day alone before one is.
		/// </summary>
		public DateTime FullTime
		{
			get { return current >= 0 ? Frames[current].Time : date; }
		}

		/// <summary>
		/// Goes to the last frame at or before the time of day, or to the first frame when none is.
		/// </summary>
		public TimeSpan Time
		{
			set
			{
				int frame = LastAtOrBefore(date + value);
				if (frame < 0)
					frame = Next(-1, PlaybackDirection.Forward);
				if (frame >= 0)
					MoveTo(frame, false);
			}
		}

		/// <summary>
		/// The frame shown, cut to Zoom, with Enhancement and Brightness applied.
		/// </summary>
		public Image GetImage()
		{
			return Render(image);
		}

		/// <summary>
		/// The frames' native size, empty until a frame has been read.
		/// </summary>
		public Size Size { get; private set; }

		/// <summary>
		/// The part of the frame that GetImage gives; empty for the whole frame.
		/// </summary>
		public Rectangle Zoom
		{
			get { return zoom; }
			set
			{
				zoom = value;
				Rerender();
			}
		}

		public void Play(PlaybackDirection direction)
		{
			this.direction = direction;
			loopsPlayed = 0;
			playing = true;
			Playing?.Invoke(this, new PlayingEventArgs(direction));
			ScheduleNext();
		}

		public void Stop()
		{
			timer.Stop();
			if (playing)
			{
				playing = false;
				Stopped?.Invoke(this, new StoppedEventArgs());
			}
		}

		/// <summary>
		/// Steps count frames, or with byMinute count minutes: forward to the first frame at or
		/// after that time, backward to the last frame at or before it.
		/// </summary>
		public void Seek(PlaybackDirection direction, bool byMinute, int count)
		{
			int frame = current;
			if (byMinute)
			{
				DateTime target = FullTime.AddMinutes(direction == PlaybackDirection.Forward ? count : -count);
				frame = direction == PlaybackDirection.Forward ? FirstAtOrAfter(target) : LastAtOrBefore(target);
				if (frame < 0)
					frame = Next(-1, direction == PlaybackDirection.Forward ? PlaybackDirection.Backward : PlaybackDirection.Forward);
			}
			else
			{
				for (int i = 0, next; i < count && (next = Next(frame, direction)) >= 0; i++)
					frame = next;
			}
			if (frame >= 0 && frame != current)
				MoveTo(frame, false);
		}

		/// <summary>
		/// Goes to the first frame (backward) or the last (forward).
		/// </summary>
		public void SeekEnd(PlaybackDirection direction)
		{
			int frame = Next(-1, direction == PlaybackDirection.Forward ? PlaybackDirection.Backward : PlaybackDirection.Forward);
			if (frame >= 0)
				MoveTo(frame, false);
		}

		public int MinSpeed
		{
			get { return -4; }
		}

		public int MaxSpeed
		{
			get { return 4; }
		}

		/// <summary>
		/// 0 plays at the recorded pace; each step up doubles it, each step down halves it.
		/// </summary>
		public int Speed
		{
			get { return speed; }
			set { speed = Math.Max(MinSpeed, Math.Min(MaxSpeed, value)); }
		}

		/// <summary>
		/// Above 0, forward play starts the day again until it has played it this many times.
		/// </summary>
		public uint LoopCount { get; set; }

		/// <summary>
		/// Moves visit the frames recorded on motion only.
		/// </summary>
		public bool MotionOnly { get; set; }

		/// <summary>
		/// Holds back NewImage for changes of zoom or enhancement until the next move.
		/// </summary>
		public void PauseRendering()
		{
			renderingPaused = true;
		}

		/// <summary>
		/// Forward play plays each sound clip of the day as it reaches it.
		/// </summary>
		public bool Audio { get; set; }

		/// <summary>
		/// A gamma factor: 1 leaves the frame as it is, above 1 brightens its darker parts.
		/// </summary>
		public float Enhancement
		{
			get { return enhancement; }
			set
			{
				enhancement = value;
				Rerender();
			}
		}

		/// <summary>
		/// -250 to 250, added to each colour of each pixel; 0 leaves the frame as it is.
		/// </summary>
		public int Brightness
		{
			get { return brightness; }
			set
			{
				brightness = value;
				Rerender();
			}
		}

		/// <summary>
		/// The window to draw into, for a playback that draws itself; none here does, so it is
		/// only kept.
		/// </summary>
		public IntPtr PreviewWindow { get; set; }

		public void UpdatePreviewWindow()
		{
		}

		/// <summary>
		/// One value a minute of the day: 0 nothing recorded, 1 frames, 2 motion.
		/// </summary>
		public int[] TimelineData
		{
			get
			{
				var data = new int[24 * 60];
				foreach (Frame frame in Frames)
				{
					int minute = (int)frame.Time.TimeOfDay.TotalMinutes;
					data[minute] = Math.Max(data[minute], frame.Motion ? 2 : 1);
				}
				return data;
			}
		}

		/// <summary>
		/// The day's tripwire crossings in time order.
		/// </summary>
		public DateTime[] TimelineTripwireData
		{
			get { return tripwire; }
		}

		public Image TimelineImage(Size size)
		{
			return Timeline.TimelineImage(TimelineData, size, tripwire.Select(time => new TimelineMarker(time, Color.Lime)).ToArray());
		}

		/// <summary>
		/// Starts a video of the frames from start to end; returns how many there are.
		/// </summary>
		public int StartVideoSequence(TimeSpan start, TimeSpan end)
		{
			videoFrames = Enumerable.Range(0, Frames.Count)
				.Where(i => Visible(i) && Frames[i].Time >= date + start && Frames[i].Time <= date + end).ToList();
			videoPosition = 0;
			return videoFrames.Count;
		}

		public Bitmap GetVideoFrame()
		{
			return Render(ReadFrame(Frames[videoFrames[videoPosition]], videoPosition > 0));
		}

		public DateTime GetVideoTime()
		{
			return Frames[videoFrames[videoPosition]].Time;
		}

		public bool NextVideoFrame()
		{
			return ++videoPosition < videoFrames.Count;
		}

		public void EndVideoSequence()
		{
			videoFrames = null;
		}

		/// <summary>
		/// Writes a video of the frames from start to end, for a playback that does so itself.
		/// </summary>
		public virtual void CreateVideo(TimeSpan start, TimeSpan end, string filename, int sizeLimit, ProgressCallback progressCallback)
		{
			throw new NotSupportedException("This playback does not write video files itself.");
		}

		public virtual void Dispose()
		{
			Stop();
			timer.Dispose();
			foreach (SoundPlayer sound in sounds)
				sound.Dispose();
		}

		private bool Visible(int frame)
		{
			return !MotionOnly || Frames[frame].Motion;
		}

		/// <summary>
		/// The next frame to visit from the one given, or -1 past the end; from -1 the first
		/// frame that way.
		/// </summary>
		private int Next(int frame, PlaybackDirection direction)
		{
			int step = direction == PlaybackDirection.Forward ? 1 : -1;
			if (frame < 0)
				frame = direction == PlaybackDirection.Forward ? -1 : Frames.Count;
			for (frame += step; frame >= 0 && frame < Frames.Count; frame += step)
			{
				if (Visible(frame))
					return frame;
			}
			return -1;
		}

		private int LastAtOrBefore(DateTime time)
		{
			int found = -1;
			for (int i = 0; i < Frames.Count && Frames[i].Time <= time; i++)
			{
				if (Visible(i))
					found = i;
			}
			return found;
		}

		private int FirstAtOrAfter(DateTime time)
		{
			for (int i = 0; i < Frames.Count; i++)
			{
				if (Frames[i].Time >= time && Visible(i))
					return i;
			}
			return -1;
		}

		private void MoveTo(int frame, bool followsOn)
		{
			DateTime from = FullTime;
			renderingPaused = false;
			try
			{
				image = ReadFrame(Frames[frame], followsOn);
				if (image != null)
					Size = image.Size;
			}
			catch (Exception e)
			{
				var args = new PlayExceptionEventArgs(e) { StopPlaying = PlayException == null };
				PlayException?.Invoke(this, args);
				if (args.StopPlaying)
					Stop();
				return;
			}
			current = frame;
			NewTime?.Invoke(this, new NewTimeEventArgs(FullTime));
			NewImage?.Invoke(this, EventArgs.Empty);
			if (Audio && followsOn)
			{
				foreach (Frame clip in Clips.Where(clip => clip.Time > from && clip.Time <= FullTime))
				{
					var sound = new SoundPlayer(clip.Location);
					sounds.Add(sound);
					sound.Play();
				}
			}
		}

		private void ScheduleNext()
		{
			int next = Next(current, direction);
			double wait = next < 0 || current < 0 ? 0 : Math.Min(LongestWait, Math.Abs((Frames[next].Time - Frames[current].Time).TotalMilliseconds));
			timer.Interval = Math.Max(1, (int)(wait / Math.Pow(2, speed)));
			timer.Start();
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			timer.Stop();
			int next = Next(current, direction);
			if (next < 0)
			{
				if (direction == PlaybackDirection.Forward && LoopCount > 0 && ++loopsPlayed < LoopCount)
					next = Next(-1, direction);
				if (next < 0)
				{
					Stop();
					return;
				}
			}
			MoveTo(next, direction == PlaybackDirection.Forward);
			if (playing)
				ScheduleNext();
		}

		private void Rerender()
		{
			if (!renderingPaused && image != null)
				NewImage?.Invoke(this, EventArgs.Empty);
		}

		private Bitmap Render(Bitmap frame)
		{
			if (frame == null)
				return null;
			Rectangle whole = new Rectangle(Point.Empty, frame.Size);
			Rectangle part = zoom.IsEmpty ? whole : Rectangle.Intersect(zoom, whole);
			Bitmap result = frame.Clone(part.IsEmpty ? whole : part, PixelFormat.Format24bppRgb);
			if (enhancement == 1f && brightness == 0)
				return result;

			var levels = new byte[256];
			for (int level = 0; level < 256; level++)
				levels[level] = (byte)Math.Max(0, Math.Min(255, 255 * Math.Pow(level / 255.0, 1 / enhancement) + brightness));
			BitmapData data = result.LockBits(new Rectangle(Point.Empty, result.Size), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			var pixels = new byte[data.Stride * data.Height];
			Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = levels[pixels[i]];
			Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
			result.UnlockBits(data);
			return result;
		}
	}
}
