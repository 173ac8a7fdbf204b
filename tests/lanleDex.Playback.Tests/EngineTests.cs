/*
 * Checks the Classic playback engine on a recording built in a temp folder. The constructor writes
 * a tripwire file, opens the recording, counts NewTime and Stopped events into shared fields and
 * loads the first day; Dispose releases the playback before deleting the folder. Each test then
 * drives the engine by stepping, setting Time, playing or changing render settings, and reads
 * FullTime, the counters, the rendered image or the timeline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using lanleDex.Playback.Viewer;
using Xunit;

namespace lanleDex.Playback.Tests
{
    /// <summary>
    /// The engine's rules, on a recording of eight frames on 2026-12-01: 10:00:00.000 to
    /// 10:00:00.700 a tenth of a second apart (the third and sixth on motion), and 11:30:00.
    /// </summary>
    public class EngineTests : IDisposable
    {
        static readonly DateTime Day = new DateTime(2026, 12, 1);
        /// <summary>
        /// Each name is a day folder and a time, with an m suffix marking motion; the 2026-12-02
        /// frame makes a second available day.
        /// </summary>
        readonly string folder = Ui.Recording("2026-12-01/100000000", "2026-12-01/100000100", "2026-12-01/100000200m", "2026-12-01/100000300",
            "2026-12-01/100000400", "2026-12-01/100000500m", "2026-12-01/100000600", "2026-12-01/113000000", "2026-12-02/080000000");
        readonly Classic playback;
        readonly List<DateTime> times = new List<DateTime>();
        int stops;

        public EngineTests()
        {
            // The crossings are written out of order, and TimelineTripwireData returns them
            // sorted, 09:59:00 before 10:00:00.250.
            File.WriteAllText(Path.Combine(folder, "2026-12-01", "tripwire.txt"), "10:00:00.250\n09:59:00.000\n");
            playback = new Classic(folder);
            playback.NewTime += (sender, e) => times.Add(e.Time);
            playback.Stopped += (sender, e) => stops++;
            playback.Load(Day);
        }

        public void Dispose()
        {
            playback.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// At(0, 90) is 11:30:00, the last frame of the first day.
        /// </summary>
        DateTime At(int millisecond, int minute = 0)
        {
            return Day.AddHours(10).AddMinutes(minute).AddMilliseconds(millisecond);
        }

        [Fact]
        public void LoadsADayAndShowsItsFirstFrame()
        {
            var events = new List<string>();
            playback.LoadingStarted += (sender, e) => events.Add("started");
            playback.LoadingFinished += (sender, e) => events.Add("finished " + playback.HasImages);
            playback.NewImage += (sender, e) => events.Add("image " + Ui.Frame(playback.GetImage()));

            playback.Load(Day.AddDays(1));
            // HasImages is already true while LoadingFinished runs, and NewImage comes after it.
            Assert.Equal(new[] { "started", "finished True", "image 8" }, events);
            playback.Load(Day.AddDays(2));
            // A day with no folder leaves no images but still moves FullTime to its midnight.
            Assert.False(playback.HasImages);
            Assert.Equal(Day.AddDays(2), playback.FullTime);
            Assert.Equal(new[] { Day, Day.AddDays(1) }, playback.AvailableDates);
            Assert.Equal(new Size(64, 48), playback.Size);
        }

        [Fact]
        public void StepsSeeksAndGoesToTimes()
        {
            playback.Seek(PlaybackDirection.Forward, false, 3);
            // Plain steps move frame by frame and stop at the first frame instead of wrapping: ten
            // back from 10:00:00.300 ends on 10:00:00.000.
            Assert.Equal(At(300), playback.FullTime);
            playback.Seek(PlaybackDirection.Backward, false, 10);
            Assert.Equal(At(0), playback.FullTime);
            playback.Seek(PlaybackDirection.Forward, true, 1);
            // With the flag set, a step leaves the nearby frames behind: forward from 10:00:00.000
            // it lands on 11:30, and back from 11:30 it lands on 10:00:00.600.
            Assert.Equal(At(0, 90), playback.FullTime);
            playback.Seek(PlaybackDirection.Backward, true, 1);
            Assert.Equal(At(600), playback.FullTime);
            playback.SeekEnd(PlaybackDirection.Backward);
            Assert.Equal(At(0), playback.FullTime);
            playback.SeekEnd(PlaybackDirection.Forward);
            Assert.Equal(At(0, 90), playback.FullTime);

            playback.Time = new TimeSpan(0, 10, 0, 0, 450);
            // Setting Time picks the latest frame at or before it, so 10:00:00.450 gives .400, and
            // 09:00, which is before every frame, gives the first.
            Assert.Equal(At(400), playback.FullTime);
            playback.Time = new TimeSpan(9, 0, 0);
            Assert.Equal(At(0), playback.FullTime);
            Assert.Equal(0, Ui.Frame(playback.GetImage()));
        }

        [Fact]
        public void MotionOnlyVisitsMotionFrames()
        {
            playback.MotionOnly = true;
            playback.Seek(PlaybackDirection.Forward, false, 1);
            // Only the .200 and .500 frames count now, so five steps from .200 stop at .500 and
            // .450 falls back to .200; StartVideoSequence over the whole day returns 2.
            Assert.Equal(At(200), playback.FullTime);
            playback.Seek(PlaybackDirection.Forward, false, 5);
            Assert.Equal(At(500), playback.FullTime);
            playback.Time = new TimeSpan(0, 10, 0, 0, 450);
            Assert.Equal(At(200), playback.FullTime);
            Assert.Equal(2, playback.StartVideoSequence(TimeSpan.Zero, new TimeSpan(23, 0, 0)));
        }

        [Fact]
        public void PlaysBothWaysAndLoops()
        {
            playback.Time = new TimeSpan(0, 10, 0, 0, 400);
            playback.Play(PlaybackDirection.Backward);
            Assert.True(Ui.Until(() => stops == 1));
            // Backward play from .400 raises NewTime down to the first frame, then Stopped once.
            Assert.Equal(new[] { 400, 300, 200, 100, 0 }, times.Skip(times.Count - 5).Select(t => (int)(t - At(0)).TotalMilliseconds));

            playback.Time = new TimeSpan(0, 10, 0, 0, 500);
            times.Clear();
            playback.LoopCount = 2;
            playback.Speed = 4;
            playback.Play(PlaybackDirection.Forward);
            Assert.True(Ui.Until(() => stops == 2));
            Assert.Equal(new[] { At(600), At(0, 90), At(0) }, times.Take(3));
            Assert.Equal(At(0, 90), playback.FullTime);
            // Two loops from .500: .600 and 11:30 end the first pass, then all eight frames play
            // once more, giving 10 NewTime events in all and ending on 11:30.
            Assert.Equal(10, times.Count);
        }

        [Fact]
        public void SpeedScalesTheRecordedPace()
        {
            var timer = Ui.Field<Timer>(playback, "timer");
            playback.Speed = 9;
            // Speed is capped at 4; at -1 the 100 ms gap between frames is played over 200 ms.
            Assert.Equal(4, playback.Speed);
            playback.Speed = -1;
            playback.Play(PlaybackDirection.Forward);
            Assert.Equal(200, timer.Interval);
            playback.Stop();
            // Six steps from the first frame reach .600, the last frame before the 11:30 gap.
            playback.Seek(PlaybackDirection.Forward, false, 6);
            playback.Speed = 0;
            // The gap to 11:30 is passed over in a second.
            playback.Play(PlaybackDirection.Forward);
            Assert.Equal(1000, timer.Interval);
        }

        [Fact]
        public void RendersZoomAndEnhancement()
        {
            var images = 0;
            playback.NewImage += (sender, e) => images++;
            playback.Zoom = new Rectangle(8, 8, 20, 10);
            // The rendered image is cropped to the zoom rectangle, so it takes its 20 by 10 size.
            Assert.Equal(new Size(20, 10), playback.GetImage().Size);
            int gray = ((Bitmap)playback.GetImage()).GetPixel(5, 5).G;
            playback.Brightness = 50;
            Assert.InRange(((Bitmap)playback.GetImage()).GetPixel(5, 5).G, gray + 45, gray + 55);
            playback.Brightness = 0;
            playback.Enhancement = 2f;
            Assert.InRange(((Bitmap)playback.GetImage()).GetPixel(5, 5).G, 175, 185);
            // Four NewImage events, one each for the zoom, both brightness settings and the
            // enhancement; the GetImage calls themselves raise none.
            Assert.Equal(4, images);

            playback.PauseRendering();
            playback.Zoom = Rectangle.Empty;
            Assert.Equal(4, images);
            playback.Seek(PlaybackDirection.Forward, false, 1);
            // While rendering is paused, a setting change raises no NewImage, but a seek still
            // does.
            Assert.Equal(5, images);
        }

        [Fact]
        public void TimelineHasAValueAMinuteAndTheCrossings()
        {
            int[] data = playback.TimelineData;
            // One value per minute of the day: minute 600, holding the motion frames, is 2, minute
            // 690 with its single frame is 1, and every other minute is 0.
            Assert.Equal(1440, data.Length);
            Assert.Equal(2, data[600]);
            Assert.Equal(1, data[690]);
            Assert.Equal(2, data.Count(value => value != 0));
            Assert.Equal(new[] { Day.AddMinutes(599), At(250) }, playback.TimelineTripwireData);

            // At 1440 pixels wide each minute is one column: 0 draws white, 2 red and 1 royal
            // blue, and the 10:30 marker paints column 630 lime.
            var image = (Bitmap)Timeline.TimelineImage(data, new Size(1440, 4), new[] { new TimelineMarker(At(0, 30), Color.Lime) });
            Assert.Equal(Color.White.ToArgb(), image.GetPixel(599, 1).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), image.GetPixel(600, 1).ToArgb());
            Assert.Equal(Color.RoyalBlue.ToArgb(), image.GetPixel(690, 1).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), image.GetPixel(630, 1).ToArgb());
        }

        [Fact]
        public void AFrameThatFailsToLoadRaisesPlayException()
        {
            File.WriteAllText(Path.Combine(folder, "2026-12-01", "100000100.jpg"), "not a JPEG");
            var failures = new List<PlayExceptionEventArgs>();
            // Setting StopPlaying in the handler ends playback, which raises Stopped; the position
            // stays on the last frame that loaded.
            playback.PlayException += (sender, e) => { failures.Add(e); e.StopPlaying = true; };
            playback.Play(PlaybackDirection.Forward);
            Assert.True(Ui.Until(() => stops == 1));
            Assert.Single(failures);
            Assert.Equal(At(0), playback.FullTime);
            File.Copy(Path.Combine(folder, "2026-12-01", "100000000.jpg"), Path.Combine(folder, "2026-12-01", "100000100.jpg"), true);
            // Once the file is valid again the same step succeeds, so the failed frame is read
            // again rather than remembered as bad.
            playback.Seek(PlaybackDirection.Forward, false, 1);
            Assert.Equal(At(100), playback.FullTime);
        }

        [Fact]
        public void LoadsTheDateTheCommandLineAsksFor()
        {
            // First gives the first recorded day and Last the last one, while Specific gives the
            // requested date even though nothing was recorded on it.
            foreach (var request in new[] { (LoadDateValues.First, Day, Day), (LoadDateValues.Last, Day, Day.AddDays(1)), (LoadDateValues.Specific, Day.AddDays(5), Day.AddDays(5)) })
            {
                Program.LoadDate = request.Item1;
                Program.LoadDateRequested = request.Item2;
                Program.LoadRequestedDate(playback);
                Assert.Equal(request.Item3, playback.FullTime.Date);
            }
            Assert.False(playback.HasImages);
        }

        [Fact]
        public void GivesThePlaybackThatFitsTheFolder()
        {
            Assert.IsType<Classic>(Playback.GetPlaybackObject(folder));
            // A day folder itself is refused because it holds no day folders; ImgSource takes the
            // parent folder and the recording's name.
            var e = Assert.Throws<PlaybackException>(() => Playback.GetPlaybackObject(Path.Combine(folder, "2026-12-01")));
            Assert.Contains("no day folders", e.Message);
            Assert.Equal(Day, new ImgSource(Path.GetDirectoryName(folder), Path.GetFileName(folder)).AvailableDates.First());
        }
    }
}
