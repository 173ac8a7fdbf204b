// Stand-in for the recording server that remote playback talks to. It serves a store laid out
// like ImgSource's, a feed a sub-folder, over HTTP on a loopback address:
//   /session                                  opens a session, answers its id
//   /session/close?session=id                 closes it
//   /feeds/{feed}/dates                       the feed's days, yyyy-MM-dd a line
//   /feeds/{feed}/{day}/frames                the day's frames, HHmmssfff a line, m after a motion frame
//   /feeds/{feed}/{day}/tripwire              the day's tripwire crossings, HH:mm:ss.fff a line
//   /feeds/{feed}/{day}/frame?time=HHmmssfff  one frame, as JPEG
//   /feeds/{feed}/{day}/stream?from=HHmmssfff the frames from that time on, as a multipart MJPEG stream
//   /feeds/{feed}/{day}/h264?from=HHmmssfff   the frames from that time on, as an H.264 stream (ffmpeg, libx264)
//   /feeds/{feed}/{day}/video?start=..&end=.. an AVI (Motion JPEG, 5 frames a second) of that range
// Every request but /session carries session=id; a session unknown, closed or idle for longer
// than the idle time is refused with 403.
// Usage: RecordingServer.exe <store folder> <address:port> <idle seconds>
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AviFile;

static class RecordingServer
{
	static string store;
	static TimeSpan idle;
	static readonly ConcurrentDictionary<string, DateTime> sessions = new ConcurrentDictionary<string, DateTime>();

	static int Main(string[] args)
	{
		if (args.Length != 3)
		{
			Console.Error.WriteLine("Usage: RecordingServer.exe <store folder> <address:port> <idle seconds>");
			return 1;
		}
		store = args[0];
		idle = TimeSpan.FromSeconds(double.Parse(args[2]));
		var listener = new HttpListener();
		listener.Prefixes.Add("http://" + args[1] + "/");
		listener.Start();
		Console.WriteLine("Serving " + store + " on http://" + args[1] + "/");
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			ThreadPool.QueueUserWorkItem(state => Handle(context));
		}
	}

	static void Handle(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
		string session = context.Request.QueryString["session"] ?? "";
		Console.WriteLine(context.Request.Url.PathAndQuery);
		try
		{
			if (path.Length == 1 && path[0] == "session")
			{
				session = Guid.NewGuid().ToString("N");
				sessions[session] = DateTime.Now;
				Send(response, 200, session);
			}
			else if (path.Length == 2 && path[0] == "session" && path[1] == "close")
			{
				sessions.TryRemove(session, out DateTime _);
				Send(response, 200, "closed");
			}
			else if (!Use(session))
				Send(response, 403, "the session is unknown, closed, or was idle for too long");
			else if (path.Length == 3 && path[0] == "feeds" && path[2] == "dates")
				Send(response, 200, Lines(Directory.GetDirectories(Path.Combine(store, path[1])).Select(Path.GetFileName).OrderBy(day => day)));
			else if (path.Length == 4 && path[0] == "feeds")
				Day(context, session, Path.Combine(store, path[1], path[2]), path[3]);
			else
				Send(response, 404, "no such request");
		}
		catch (Exception e)
		{
			// No such feed, day or frame; or the client went away while being sent a stream.
			try
			{
				Send(response, 404, e.Message);
			}
			catch (Exception)
			{
			}
		}
	}

	static void Day(HttpListenerContext context, string session, string day, string what)
	{
		HttpListenerResponse response = context.Response;
		// The day's frame files by time, HHmmssfff.
		SortedDictionary<string, string> frames = new SortedDictionary<string, string>(
			Directory.GetFiles(day, "*.jpg").ToDictionary(file => Path.GetFileNameWithoutExtension(file).TrimEnd('m')), StringComparer.Ordinal);
		string tripwire = Path.Combine(day, "tripwire.txt");
		switch (what)
		{
			case "frames":
				Send(response, 200, Lines(frames.Values.Select(Path.GetFileNameWithoutExtension)));
				break;
			case "tripwire":
				Send(response, 200, File.Exists(tripwire) ? File.ReadAllText(tripwire) : "");
				break;
			case "frame":
				response.ContentType = "image/jpeg";
				Send(response, 200, File.ReadAllBytes(frames[context.Request.QueryString["time"]]));
				break;
			case "stream":
				response.ContentType = "multipart/x-mixed-replace; boundary=frame";
				response.SendChunked = true;
				using (Stream output = response.OutputStream)
				{
					foreach (var frame in frames.Where(frame => String.CompareOrdinal(frame.Key, context.Request.QueryString["from"]) >= 0))
					{
						byte[] jpeg = File.ReadAllBytes(frame.Value);
						byte[] head = Encoding.ASCII.GetBytes("--frame\r\nContent-Type: image/jpeg\r\nX-Frame-Time: " + frame.Key + "\r\nContent-Length: " + jpeg.Length + "\r\n\r\n");
						output.Write(head, 0, head.Length);
						output.Write(jpeg, 0, jpeg.Length);
						output.Write(new byte[] { 13, 10 }, 0, 2);
						Use(session);
					}
				}
				break;
			case "h264":
				response.ContentType = "video/h264";
				response.SendChunked = true;
				using (Stream output = response.OutputStream)
				using (Process encoder = Process.Start(new ProcessStartInfo("ffmpeg", "-loglevel error -probesize 32 -analyzeduration 0 -f image2pipe -c:v mjpeg -i pipe:0 " +
					"-c:v libx264 -preset ultrafast -tune zerolatency -pix_fmt yuv420p -flush_packets 1 -f h264 pipe:1") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true }))
				{
					// The stream goes out as it is encoded; a client gone away stops the encoder.
					Task sending = Task.Run(() =>
					{
						try
						{
							encoder.StandardOutput.BaseStream.CopyTo(output);
						}
						catch (Exception)
						{
							encoder.Kill();
						}
					});
					foreach (var frame in frames.Where(frame => String.CompareOrdinal(frame.Key, context.Request.QueryString["from"]) >= 0))
					{
						byte[] jpeg = File.ReadAllBytes(frame.Value);
						encoder.StandardInput.BaseStream.Write(jpeg, 0, jpeg.Length);
						Use(session);
					}
					encoder.StandardInput.Close();
					sending.Wait();
				}
				break;
			case "video":
				string[] range = frames.Keys.Where(time => String.CompareOrdinal(time, context.Request.QueryString["start"]) >= 0 && String.CompareOrdinal(time, context.Request.QueryString["end"]) <= 0).ToArray();
				if (range.Length == 0)
				{
					Send(response, 404, "There are no images between the times specified.");
					break;
				}
				string file = Path.GetTempFileName();
				var video = new AviManager(file, false);
				var options = new Avi.AVICOMPRESSOPTIONS { fccType = (uint)Avi.mmioStringToFOURCC("vids", 0), fccHandler = (uint)Avi.mmioStringToFOURCC("MJPG", 0), dwQuality = 7500 };
				VideoStream stream = null;
				foreach (string time in range)
				{
					using (var frame = new Bitmap(frames[time]))
					{
						if (stream == null)
							stream = video.AddVideoStream(options, 5, frame);
						else
							stream.AddFrame(frame);
					}
				}
				video.Close();
				response.ContentType = "video/avi";
				Send(response, 200, File.ReadAllBytes(file));
				File.Delete(file);
				break;
			default:
				Send(response, 404, "no such request");
				break;
		}
	}

	/// <summary>
	/// Whether the session is open and was used within the idle time; marks it used if so, and
	/// drops it if it was idle for too long.
	/// </summary>
	static bool Use(string session)
	{
		if (!sessions.TryGetValue(session, out DateTime last))
			return false;
		if (DateTime.Now - last > idle)
		{
			sessions.TryRemove(session, out last);
			return false;
		}
		sessions[session] = DateTime.Now;
		return true;
	}

	static string Lines(IEnumerable<string> lines)
	{
		return String.Concat(lines.Select(line => line + "\n"));
	}

	static void Send(HttpListenerResponse response, int status, string text)
	{
		Send(response, status, Encoding.ASCII.GetBytes(text));
	}

	static void Send(HttpListenerResponse response, int status, byte[] data)
	{
		response.StatusCode = status;
		response.ContentLength64 = data.Length;
		response.OutputStream.Write(data, 0, data.Length);
		response.Close();
	}
}
