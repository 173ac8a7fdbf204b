/*
 * Exercises remote playback against a separate recording server process, which RecordingServer
 * starts once for the test class through xUnit's class fixture and kills afterwards. Open sets up
 * a single Remote source pointing at that server and shows a PlaybackWindow. The window tests then
 * press its toolbar buttons and inspect the playback's state, including private fields read by
 * reflection. One test drives Remote and VideoGeneration directly, with no window. Another relies
 * on the server's three-second idle limit to expire a session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using lanleDex.Playback.Viewer;
using Xunit;

namespace lanleDex.Playback.Tests
{
    /// <summary>
    /// The recording server on port 18590 serving the sample store, dropping sessions idle for 3 s.
    /// </summary>
    public sealed class RecordingServer : IDisposable
    {
        public const string Url = "http://127.0.0.1:18590";
        /// <summary>
        /// Ui.Server returns only once the server answers on /session, so tests never start against
        /// a server that isn't listening. The second argument is the idle timeout in seconds, which
        /// AnExpiredSessionEndsThePlayback depends on.
        /// </summary>
        readonly Process server = Ui.Server(18590, 3);

        public void Dispose()
        {
            // WaitForExit after Kill makes sure the process has ended before disposal returns.
            server.Kill();
            server.WaitForExit();
        }
    }

    public class RemoteTests : IClassFixture<RecordingServer>, IDisposable
    {
        static readonly DateTime Day = new DateTime(2026, 12, 1);
        PlaybackWindow window;

        public void Dispose()
        {
            // Ui.Close returns at once when no window was opened, as in the test that uses Remote
            // directly.
            Ui.Close(window);
        }

        /// <summary>
        /// The control is looked up afresh on each use, so this reads the playback of whichever
        /// window the current test opened.
        /// </summary>
        Playback Playback => Ui.Find<PlaybackControl>(window, "PlaybackControls").Playback;

        /// <summary>
        /// Opens the window on a feed of the server; returns the messages it shows meanwhile.
        /// </summary>
        string Open(string feed, RemotePlaybackStreamType type)
        {
            Ui.Sources(LoadDateValues.First, Ui.Source(PlaybackInfoType.Remote, feed, feed, RecordingServer.Url, type.ToString()));
            window = new PlaybackWindow();
            // SingleOrDefault gives null when no message box appeared and throws if more than one
            // did, so asserting Null checks for a clean open.
            return Ui.Messages(() => window.Show()).SingleOrDefault();
        }

        [Fact]
        public void PlaysAFeedFromTheServer()
        {
            Assert.Null(Open("feed2", RemotePlaybackStreamType.MJPEG));
            Assert.Equal(Day.AddHours(9).AddMilliseconds(500), Playback.FullTime);
            Assert.Equal(new[] { new DateTime(2026, 12, 1, 12, 30, 5) }, Playback.TimelineTripwireData);
            Ui.Button(window, "StepForwards").PerformClick();
            // Stepping moves the time by one second, from 09:00:00.5 to 09:00:01.5, without
            // opening the stream. The stream stays null until playing starts.
            Assert.Equal(Day.AddHours(9).AddMilliseconds(1500), Playback.FullTime);
            Assert.Null(Ui.Field<Stream>(Playback, "stream"));

            Ui.Button(window, "PlayForwards").PerformClick();
            // Until pumps messages for up to five seconds. Playing must advance at least two more
            // seconds, and only then has the stream been opened.
            Assert.True(Ui.Until(() => Playback.FullTime >= Day.AddHours(9).AddMilliseconds(3500)));
            Assert.NotNull(Ui.Field<Stream>(Playback, "stream"));
            Assert.Equal(new System.Drawing.Size(480, 360), Ui.Find<PictureBox>(window, "ImageFrame").Image.Size);

            // The session is read before closing the window, which ends it. The server then
            // answers a request carrying that session with 403 Forbidden, which WebClient raises
            // as a WebException.
            string session = Ui.Field<string>(Playback, "session");
            Ui.Close(window);
            var e = Assert.Throws<System.Net.WebException>(() => new System.Net.WebClient().DownloadString(RecordingServer.Url + "/feeds/feed2/dates?session=" + session));
            Assert.Equal(System.Net.HttpStatusCode.Forbidden, ((System.Net.HttpWebResponse)e.Response).StatusCode);
        }

        [Fact]
        public void TheServerMakesTheVideo()
        {
            string file = Path.GetTempFileName();
            using (var remote = new Remote(RecordingServer.Url, "feed1", RemotePlaybackStreamType.JPEG))
            {
                remote.Load(Day);
                var generation = new VideoGeneration(remote);
                int progress = 0;
                // A seven-second span under a limit of 1000000 runs to completion, so the last
                // percentage reported is 100.
                generation.CreateVideo(Day.AddHours(9), Day.AddHours(9).AddSeconds(7), file, 1000000, (percent, message) => { progress = percent; return false; });
                Assert.Equal(100, progress);
                byte[] avi = File.ReadAllBytes(file);
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(avi, 0, 4));
                // Offset 48 is the avih total-frame count when avih directly follows the RIFF and
                // hdrl headers (12 + 12 + 8 header bytes, plus 16 into avih). Here the span yields
                // eight frames.
                Assert.Equal(8, BitConverter.ToInt32(avi, 48));

                // Stretching the span to an hour under a limit of 1000 ends in the size-limit
                // exception. A span beyond the sample's frames ends in the no-images exception.
                Assert.StartsWith("The video reached", Assert.Throws<VideoSizeLimitReachedException>(() => generation.CreateVideo(Day.AddHours(9), Day.AddHours(10), file, 1000, (p, m) => false)).Message);
                Assert.Equal("There are no images between the times specified.", Assert.Throws<VideoGenerationException>(() => generation.CreateVideo(Day.AddHours(10), Day.AddHours(11), file, 1000000, (p, m) => false)).Message);
            }
            File.Delete(file);
        }

        [Fact]
        public void AnExpiredSessionEndsThePlayback()
        {
            Open("feed1", RemotePlaybackStreamType.JPEG);
            // Sleeping without pumping keeps the window idle past the server's three-second limit,
            // so the next request finds its session gone.
            Thread.Sleep(3500);
            string message = Ui.Messages(() => Ui.Button(window, "StepForwards").PerformClick()).Single();
            Assert.StartsWith("The playback session has expired", message);
            Assert.True(window.IsDisposed);
        }

        [Fact]
        public void PlaysForwardOverTheH264Stream()
        {
            Assert.Null(Open("feed1", RemotePlaybackStreamType.H264));
            var shown = new List<(DateTime Time, Bitmap Image)>();
            // Each new image is recorded together with the playback time at which it arrives.
            Playback.NewImage += (sender, e) => shown.Add((Playback.FullTime, (Bitmap)Playback.GetImage()));
            // At speed 1, seven seconds of playback would outlast Until's five-second default.
            Playback.Speed = 4;
            Ui.Button(window, "PlayForwards").PerformClick();
            Assert.True(Ui.Until(() => Playback.FullTime >= Day.AddHours(9).AddSeconds(7)));
            Assert.NotNull(Ui.Field<Process>(Playback, "decoder"));

            // Each frame shown is, of the recorded frames, nearest to the one of its time.
            string[] recorded = Directory.GetFiles(Path.Combine(Ui.Sample, "feed1", "2026-12-01"), "0900*.jpg");
            // The first seven images arrive at 09:00:01 through 09:00:07. For each one, the
            // recorded file that differs least from it must be named after its time. Names are
            // HHmmssfff with an optional trailing m, which TrimEnd removes.
            Assert.Equal(Enumerable.Range(1, 7).Select(second => Day.AddHours(9).AddSeconds(second)), shown.Take(7).Select(frame => frame.Time));
            foreach (var frame in shown.Take(7))
                Assert.Equal(frame.Time.ToString("HHmmssfff"), Path.GetFileNameWithoutExtension(recorded.OrderBy(file => Difference(frame.Image, file)).First()).TrimEnd('m'));
        }

        /// <summary>
        /// Sums absolute green differences over every third pixel in each direction, so a lower sum
        /// means a closer match. At 480x360 that is 19200 samples of at most 255, well within int.
        /// The recorded file must be at least as large as the image, or GetPixel throws.
        /// </summary>
        static int Difference(Bitmap image, string file)
        {
            using (var recorded = new Bitmap(file))
            {
                int sum = 0;
                for (int x = 0; x < image.Width; x += 3)
                    for (int y = 0; y < image.Height; y += 3)
                        sum += Math.Abs(image.GetPixel(x, y).G - recorded.GetPixel(x, y).G);
                return sum;
            }
        }
    }
}
