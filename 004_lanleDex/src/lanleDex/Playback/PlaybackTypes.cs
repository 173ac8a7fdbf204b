using System;

namespace lanleDex.Playback
{
	/// <summary>
	/// What a playback can do.
	/// </summary>
	[Flags]
	public enum PlaybackCapabilities
	{
		None = 0,
		Forward = 1,
		Backward = 2,
		/// <summary>
		/// Frames come whole at their native size, so they can be zoomed in place.
		/// </summary>
		ExactFrame = 4,
		/// <summary>
		/// Forward play can loop over the day.
		/// </summary>
		MultiplePlayback = 8,
		/// <summary>
		/// Play can keep to the frames recorded on motion.
		/// </summary>
		AlarmOnlyPlayback = 16,
		/// <summary>
		/// A video can be made by stepping through the frames one by one.
		/// </summary>
		VideoSequence = 32,
		/// <summary>
		/// The playback writes a video file itself.
		/// </summary>
		VideoDump = 64,
		Enhancement = 128,
		Audio = 256,
		/// <summary>
		/// The playback draws straight into the window given as its PreviewWindow.
		/// </summary>
		PreviewWindow = 512,
		/// <summary>
		/// The playback draws its own timeline image.
		/// </summary>
		HasTimelineImage = 1024
	}

	/// <summary>
	/// The buttons of the playback control that a playback can serve.
	/// </summary>
	[Flags]
	public enum PlaybackControls
	{
		None = 0,
		EndBackwards = 1,
		StepBackwards = 2,
		PlayBackwards = 4,
		PlayStop = 8,
		PlayForwards = 16,
		StepForwards = 32,
		EndForwards = 64
	}

	public enum PlaybackDirection
	{
		Forward,
		Backward
	}

	public enum RemotePlaybackStreamType
	{
		MJPEG,
		JPEG,
		H264
	}

	public class PlayingEventArgs : EventArgs
	{
		public readonly PlaybackDirection Direction;

		public PlayingEventArgs(PlaybackDirection direction)
		{
			Direction = direction;
		}
	}

	public class NewTimeEventArgs : EventArgs
	{
		public readonly DateTime Time;

		public NewTimeEventArgs(DateTime time)
		{
			Time = time;
		}
	}

	public class StoppedEventArgs : EventArgs
	{
	}

	public class PlayExceptionEventArgs : EventArgs
	{
		public readonly Exception Exception;

		/// <summary>
		/// Set by a handler to stop playing.
		/// </summary>
		public bool StopPlaying;

		public PlayExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}
	}

	/// <summary>
	/// Reports the progress of a long task; returns true to stop it.
	/// </summary>
	public delegate bool ProgressCallback(int percent, string message);

	public class PlaybackException : Exception
	{
		public PlaybackException(string message) : base(message) { }
	}

	public class RemoteSessionExpiredException : PlaybackException
	{
		public RemoteSessionExpiredException(string message) : base(message) { }
	}

	public class VideoGenerationException : Exception
	{
		public VideoGenerationException(string message) : base(message) { }
	}

	public class VideoSizeLimitReachedException : VideoGenerationException
	{
		public VideoSizeLimitReachedException(int limit, long size, TimeSpan time)
			: base(String.Format("The video reached {0:N0} bytes at {1:hh\\:mm\\:ss}, past its size limit of {2:N0} bytes.", size, time, limit)) { }
	}
}
