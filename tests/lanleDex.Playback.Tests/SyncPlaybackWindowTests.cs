/*
 * Tests the synchronised window that plays two sample feeds side by side. Open hands Program both
 * sources and the date mode before the window is built, and each test then shows it. One test
 * checks the message for a day without data. The other follows the shared time and each source's
 * own time through stepping, jumping to either end and playing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using lanleDex.Playback.Viewer;
using Xunit;

namespace lanleDex.Playback.Tests
{
    public class SyncPlaybackWindowTests : IDisposable
    {
        SyncPlaybackWindow window;

        public void Dispose()
        {
            Ui.Close(window);
        }

        void Open(LoadDateValues date)
        {
            Ui.Sources(date, Ui.Source(PlaybackInfoType.Source, "feed1", "Front door", Ui.Sample, "feed1"), Ui.Source(PlaybackInfoType.Source, "feed2", "Yard", Ui.Sample, "feed2"));
            window = new SyncPlaybackWindow();
        }

        [Fact]
        public void TellsOfADayWithoutData()
        {
            Open(LoadDateValues.Specific);
            // Set after Open because Sources leaves the requested day alone, and before Show.
            Program.LoadDateRequested = new DateTime(2030, 1, 1);
            Assert.Equal("There is no data to play back for this date.", Ui.Messages(() => window.Show()).Single());
        }

        [Fact]
        public void PlaysItsSourcesTogether()
        {
            Open(LoadDateValues.First);
            window.Show();
            Assert.Equal(new[] { "Front door", "Yard" }, new[] { "Pane1", "Pane2" }.Select(pane => Ui.Find<GroupBox>(window, pane).Text));
            var playback = (SyncPlayback)Ui.Find<PlaybackControl>(window, "PlaybackControls").Playback;
            var sources = Ui.Field<Playback[]>(playback, "sources");
            // Joins the synchronised time with each source's time, so one string captures all
            // three states.
            Func<string> times = () => String.Join(" ", new[] { playback }.Concat(sources).Select(p => p.FullTime.ToString("HH:mm:ss.f")));

            Assert.Equal("09:00:00.0 09:00:00.0 09:00:00.5", times());
            Ui.Button(window, "StepForwards").PerformClick();
            // A step moves the shared time half a second, while the first source keeps its
            // 09:00:00.0 frame.
            Assert.Equal("09:00:00.5 09:00:00.0 09:00:00.5", times());
            Ui.Button(window, "EndForwards").PerformClick();
            Assert.Equal("18:15:07.0 17:45:09.0 18:15:07.0", times());
            Assert.Equal(30 + 24 - 5, playback.Frames.Count);

            Ui.Button(window, "EndBackwards").PerformClick();
            var image = Ui.Find<PictureBox>(window, "Image2").Image;
            Ui.Button(window, "PlayForwards").PerformClick();
            // Playing must bring the second source to second 2. By then Image2 must hold a
            // different image object from the one captured at the start.
            Assert.True(Ui.Until(() => sources[1].FullTime.Second == 2));
            Assert.NotSame(image, Ui.Find<PictureBox>(window, "Image2").Image);
        }
    }
}
