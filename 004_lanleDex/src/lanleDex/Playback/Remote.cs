using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace lanleDex.Playback
{
	/// <summary>
	/// Plays a feed kept on a recording server, over HTTP, within a session that the server
	/// opens. With JPEG it fetches frame by frame; with MJPEG forward play reads the frames from
	/// one stream, and with H264 from one H.264 stream that ffmpeg decodes; every other move
	/// fetches its frame alone. The server makes the videos.
	/// </summary>
	public class Remote : Playback
	{
		private readonly string url;
		private readonly string feed;
		private readonly RemotePlaybackStreamType type;
		private string session;
		private WebResponse streamResponse;
		private Stream stream;
		private string streamTime;
		private Process decoder;
		/// <summary>
		/// The place in the day's frames of the next frame that the decoder gives.
		/// </summary>
		private int decoded;

		public Remote(string url, string feedId, RemotePlaybackStreamType type)
		{
			this.url = url.EndsWith("/") ? url : url + "/";
			feed = feedId;
			this.type = type;
			session = Encoding.ASCII.GetString(Download(this.url + "session"));
		}

		public override PlaybackCapabilities Capabilities
		{
			get
			{
				return PlaybackCapabilities.Forward | PlaybackCapabilities.Backward | PlaybackCapabilities.ExactFrame |
					PlaybackCapabilities.MultiplePlayback | PlaybackCapabilities.AlarmOnlyPlayback | PlaybackCapabilities.Enhancement |
					PlaybackCapabilities.VideoDump;
			}
		}

		public override IEnumerable<DateTime> AvailableDates
		{
			get { return Lines(Address(null, "dates", "")).Select(line => DateTime.ParseExact(line, "yyyy-MM-dd", CultureInfo.InvariantCulture)).ToList(); }
		}

		/// <summary>
		/// The server lists a day's frames by name, HHmmssfff, with an m after a motion frame's.
		/// </summary>
		internal override List<Frame> ReadDay(DateTime date)
		{
			return Lines(Address(date, "frames", "")).Select(name => Named(date, name, name.TrimEnd('m'))).ToList();
		}

		internal override DateTime[] ReadTripwire(DateTime date)
		{
			return Crossings(date, Lines(Address(date, "tripwire", "")));
		}

		internal override List<Frame> ReadClips(DateTime date)
		{
			return new List<Frame>();
		}

		internal override Bitmap ReadFrame(Frame frame, bool followsOn)
		{
			if (type == RemotePlaybackStreamType.H264 && followsOn)
			{
				Bitmap image = FromDecoder(frame);
				if (image != null)
					return image;
			}
			byte[] jpeg = null;
			if (type == RemotePlaybackStreamType.MJPEG && followsOn)
				jpeg = FromStream(frame);
			if (jpeg == null)
				jpeg = Download(Address(frame.Time.Date, "frame", "&time=" + frame.Location));
			return Decode(jpeg);
		}

		/// <summary>
		/// Downloads the server's video of the frames from start to end, unless it is larger
		/// than the size limit.
		/// </summary>
		public override void CreateVideo(TimeSpan start, TimeSpan end, string filename, int sizeLimit, ProgressCallback progressCallback)
		{
			string times = "&start=" + FrameName(start) + "&end=" + FrameName(end);
			WebResponse response;
			try
			{
				response = Open(Address(FullTime.Date, "video", times));
			}
			catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
			{
				// The server says why it can't make the video.
				throw new VideoGenerationException(new StreamReader(e.Response.GetResponseStream()).ReadToEnd());
			}
			using (response)
			{
				if (response.ContentLength > sizeLimit)
					throw new VideoSizeLimitReachedException(sizeLimit, response.ContentLength, end);
				using (Stream video = response.GetResponseStream())
				using (FileStream file = File.Create(filename))
				{
					var buffer = new byte[65536];
					int read;
					while ((read = video.Read(buffer, 0, buffer.Length)) > 0)
					{
						file.Write(buffer, 0, read);
						if (progressCallback((int)(file.Length * 100 / Math.Max(1, response.ContentLength)), "Downloading the video from the server"))
							break;
					}
				}
			}
		}

		/// <summary>
		/// Ends the session on the server.
		/// </summary>
		public void TerminateSession()
		{
			CloseStream();
			if (session == null)
				return;
			try
			{
				Download(url + "session/close?session=" + session);
			}
			catch (Exception)
			{
				// A session the server has already dropped needs no ending.
			}
			session = null;
		}

		public override void Dispose()
		{
			base.Dispose();
			TerminateSession();
		}

		private static string FrameName(TimeSpan time)
		{
			return time.ToString("hhmmssfff", CultureInfo.InvariantCulture);
		}

		private string Address(DateTime? date, string what, string query)
		{
			return url + "feeds/" + Uri.EscapeDataString(feed) + "/" + (date == null ? "" : date.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "/") +
				what + "?session=" + session + query;
		}

		/// <summary>
		/// The frame from the MJPEG stream, which is opened at the frame unless it is still
		/// before it; null when the stream doesn't hold it.
		/// </summary>
		private byte[] FromStream(Frame frame)
		{
			if (stream != null && String.CompareOrdinal(streamTime, frame.Location) >= 0)
				CloseStream();
			if (stream == null)
			{
				streamResponse = Open(Address(frame.Time.Date, "stream", "&from=" + frame.Location));
				stream = streamResponse.GetResponseStream();
			}
			while (true)
			{
				// A part: a boundary line, headers, an empty line and the JPEG.
				string line;
				while ((line = ReadLine()) == "")
				{
				}
				var headers = new Dictionary<string, string>();
				while (!String.IsNullOrEmpty(line = ReadLine()))
				{
					string[] header = line.Split(new[] { ':' }, 2);
					headers[header[0].Trim()] = header[1].Trim();
				}
				if (line == null)
					break;
				byte[] jpeg = Fill(new byte[int.Parse(headers["Content-Length"])], 0);
				if (jpeg == null)
					throw new EndOfStreamException("The stream ended inside a frame.");
				streamTime = headers["X-Frame-Time"];
				if (streamTime == frame.Location)
					return jpeg;
				if (String.CompareOrdinal(streamTime, frame.Location) > 0)
					break;
			}
			CloseStream();
			return null;
		}

		/// <summary>
		/// The frame decoded from the H.264 stream, which is opened at the frame unless it is still
		/// before it; the decoded frames follow the day's frames in order from there. Null when the
		/// stream ends before the frame.
		/// </summary>
		private Bitmap FromDecoder(Frame frame)
		{
			int index = Frames.IndexOf(frame);
			if (decoder != null && decoded > index)
				CloseStream();
			if (decoder == null)
			{
				streamResponse = Open(Address(frame.Time.Date, "h264", "&from=" + frame.Location));
				Stream h264 = streamResponse.GetResponseStream();
				decoder = Process.Start(new ProcessStartInfo("ffmpeg", "-loglevel error -probesize 32 -analyzeduration 0 -f h264 -i pipe:0 -fps_mode passthrough -f image2pipe -c:v bmp pipe:1")
				{
					UseShellExecute = false,
					RedirectStandardInput = true,
					RedirectStandardOutput = true
				});
				Stream input = decoder.StandardInput.BaseStream;
				// The stream goes to the decoder as it arrives, until it ends or is closed.
				Task.Run(() =>
				{
					try
					{
						h264.CopyTo(input);
						input.Close();
					}
					catch (Exception)
					{
					}
				});
				stream = decoder.StandardOutput.BaseStream;
				decoded = index;
			}
			while (decoded <= index)
			{
				byte[] bitmap = ReadBitmap();
				if (bitmap == null)
					break;
				if (decoded++ == index)
					return Decode(bitmap);
			}
			CloseStream();
			return null;
		}

		/// <summary>
		/// The decoder's next frame, a BMP file, which gives its length after its "BM"; null at the
		/// end.
		/// </summary>
		private byte[] ReadBitmap()
		{
			byte[] head = Fill(new byte[6], 0);
			if (head == null)
				return null;
			var bitmap = new byte[BitConverter.ToInt32(head, 2)];
			head.CopyTo(bitmap, 0);
			return Fill(bitmap, head.Length);
		}

		/// <summary>
		/// Reads the stream into the buffer from the place given to its end; null if the stream
		/// ends first.
		/// </summary>
		private byte[] Fill(byte[] buffer, int read)
		{
			for (int count; read < buffer.Length; read += count)
			{
				if ((count = stream.Read(buffer, read, buffer.Length - read)) == 0)
					return null;
			}
			return buffer;
		}

		private string ReadLine()
		{
			var line = new StringBuilder();
			for (int c = stream.ReadByte(); c != '\n'; c = stream.ReadByte())
			{
				if (c < 0)
					return null;
				if (c != '\r')
					line.Append((char)c);
			}
			return line.ToString();
		}

		private void CloseStream()
		{
			if (decoder != null && !decoder.HasExited)
				decoder.Kill();
			decoder?.Dispose();
			decoder = null;
			stream?.Dispose();
			streamResponse?.Dispose();
			stream = null;
			streamResponse = null;
		}

		private IEnumerable<string> Lines(string address)
		{
			return Encoding.ASCII.GetString(Download(address)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim());
		}

		/// <summary>
		/// A request to the server; a session it has dropped gives RemoteSessionExpiredException.
		/// </summary>
		private WebResponse Open(string address)
		{
			try
			{
				return WebRequest.Create(address).GetResponse();
			}
			catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.Forbidden)
			{
				throw new RemoteSessionExpiredException("The playback session has expired: " + new StreamReader(e.Response.GetResponseStream()).ReadToEnd());
			}
		}

		private byte[] Download(string address)
		{
			using (WebResponse response = Open(address))
			using (Stream data = response.GetResponseStream())
			{
				var copy = new MemoryStream();
				data.CopyTo(copy);
				return copy.ToArray();
			}
		}
	}
}
