/*
 * Runs the real PlaybackWindow on the sample feed and drives it the way a user or the console
 * would. Open registers one source through Ui.Sources, shows the window and waits for the first
 * frame. Tests then click named buttons, set control values and raise their protected handlers
 * through Ui.Raise, send window messages through Ui.Send, and read private fields by reflection.
 * The shared window field lets Dispose close whatever window a test opened, and Playback and Find
 * both go through it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using calteTor;
using lanleDex.Playback.Viewer;
using Microsoft.Win32;
using Xunit;

namespace lanleDex.Playback.Tests
{
    /// <summary>
    /// The single window on the sample's feed1, on 2026-12-01: frames at 09:00:00 to 09:00:07, a
    /// second apart, 12:30:00 to 12:30:05.5, half a second apart, and 17:45:00 to 17:45:09; a
    /// sound clip at 12:30:02 and tripwire crossings at 09:00:03.5 and 12:30:04.25.
    /// </summary>
    public class PlaybackWindowTests : IDisposable
    {
        static readonly DateTime Day = new DateTime(2026, 12, 1);
        PlaybackWindow window;

        public void Dispose()
        {
            Ui.Close(window);
        }

        PlaybackWindow Open(PlaybackInfoType type = PlaybackInfoType.Classic, LoadDateValues date = LoadDateValues.First, IntPtr console = default(IntPtr))
        {
            // A Source entry takes the sample folder and the feed name as two parameters; the
            // other types take the feed's folder path.
            string[] parameters = type == PlaybackInfoType.Source ? new[] { Ui.Sample, "feed1" } : new[] { Path.Combine(Ui.Sample, "feed1") };
            Ui.Sources(date, Ui.Source(type, "feed1", "Front door", parameters));
            Program.ConsoleHandle = console;
            window = new PlaybackWindow();
            window.Show();
            // Waiting for the first image means every test that uses Open starts with a loaded
            // frame.
            Assert.True(Ui.Until(() => Find<PictureBox>("ImageFrame").Image != null));
            return window;
        }

        Playback Playback => Find<PlaybackControl>("PlaybackControls").Playback;

        T Find<T>(string name) where T : Control => Ui.Find<T>(window, name);

        void Click(string button) => Ui.Button(window, button).PerformClick();

        [Theory]
        [InlineData(PlaybackInfoType.Auto)]
        [InlineData(PlaybackInfoType.Classic)]
        [InlineData(PlaybackInfoType.Source)]
        public void StartsOnTheFirstFrameOfTheDay(PlaybackInfoType type)
        {
            Open(type);
            // Each source type reaches the same first frame, and the title is the feed name
            // followed by " - Playback".
            Assert.Equal("Front door - Playback", window.Text);
            Assert.Equal(Day.AddHours(9), Playback.FullTime);
            Assert.Equal(new Size(480, 360), Find<PictureBox>("ImageFrame").Image.Size);
            Assert.True(Ui.Button(window, "ToolbarVideo").Enabled && Ui.Button(window, "ToolbarAudio").Enabled);
            Assert.True(window.ShowInTaskbar);
        }

        [Fact]
        public void ControlsPlayStepAndGoToTimes()
        {
            Open();
            var control = Find<PlaybackControl>("PlaybackControls");
            Click("StepForwards");
            Assert.Equal(Day.AddHours(9).AddSeconds(1), Playback.FullTime);
            Click("EndForwards");
            // EndForwards reaches the last frame of the day, 17:45:09, and the time picker follows
            // it.
            Assert.Equal(new DateTime(2026, 12, 1, 17, 45, 9), Playback.FullTime);
            Assert.Equal(new TimeSpan(17, 45, 9), Ui.Find<DateTimePicker>(control, "TimeControl").Value.TimeOfDay);
            Click("StepBackwards");
            Assert.Equal(new DateTime(2026, 12, 1, 17, 45, 8), Playback.FullTime);
            Click("EndBackwards");
            Assert.Equal(Day.AddHours(9), Playback.FullTime);

            var speed = Ui.Find<TrackBar>(control, "SpeedSlider");
            speed.Value = 2;
            // Setting Value raises no Scroll event, so the handler is raised by hand; the same
            // holds for the other sliders below.
            Ui.Raise(speed, "OnScroll", EventArgs.Empty);
            Assert.Equal(2, Playback.Speed);
            Click("PlayForwards");
            // PlayForwards stays checked while playing, and PlayStop clears it.
            Assert.True(Ui.Button(window, "PlayForwards").Checked);
            Assert.True(Ui.Until(() => Playback.FullTime >= Day.AddHours(9).AddSeconds(2)));
            Click("PlayStop");
            Assert.False(Ui.Button(window, "PlayForwards").Checked);

            var slider = Ui.Find<TrackBar>(control, "TimeSlider");
            // TimeSlider counts minutes of the day, so 12 * 60 + 30 = 750 is 12:30, which lands on
            // the frame at 12:30:00.
            slider.Value = 12 * 60 + 30;
            Ui.Raise(slider, "OnScroll", EventArgs.Empty);
            Assert.True(Ui.Until(() => Playback.FullTime == new DateTime(2026, 12, 1, 12, 30, 0)));

            Ui.Find<DateTimePicker>(control, "TimeControl").Value = new DateTime(2026, 12, 1, 17, 45, 5, 500);
            Ui.Find<Button>(control, "TimeGoto").PerformClick();
            // Goto picks the latest frame at or before the typed time, so 17:45:05.5 gives
            // 17:45:05.
            Assert.Equal(new DateTime(2026, 12, 1, 17, 45, 5), Playback.FullTime);
            var date = Ui.Find<DateTimePickerEx>(control, "DateControl");
            // Only days with recordings are bolded.
            Assert.Equal(new[] { Day }, date.BoldedDates);
            date.Value = Day.AddDays(1);
            Assert.Equal("There is no data to play back for this date.", Ui.Messages(() => Ui.Find<Button>(control, "TimeGoto").PerformClick()).Single());
            // A date without recordings shows the message but still moves the position to its
            // midnight.
            Assert.Equal(Day.AddDays(1), Playback.FullTime);
            date.Value = Day;
            // Closing the calendar drop-down loads the picked date at once, on its first frame.
            Ui.Raise(date, "OnCloseUp", EventArgs.Empty);
            Assert.Equal(Day.AddHours(9), Playback.FullTime);

            Click("LoopPlay");
            Assert.Equal(5u, Playback.LoopCount);
            // Looping sets LoopCount to 5 and disables the time slider; MotionOnly item 0 turns
            // motion-only playback on.
            Assert.False(slider.Enabled);
            Ui.Find<ComboBox>(control, "MotionOnly").SelectedIndex = 0;
            Assert.True(Playback.MotionOnly);
        }

        [Fact]
        public void DatePickerBoldsTheRecordedDaysOfEachMonthTheCalendarAsksFor()
        {
            var picker = new DateTimePickerEx { BoldedDates = new[] { new DateTime(2026, 10, 31), new DateTime(2026, 12, 5) } };
            // The calendar's MCN_GETDAYSTATE (NMDAYSTATE) for the three months from October 2026.
            IntPtr state = Marshal.AllocHGlobal(56);
            // All 56 bytes are zeroed as fourteen ints before the fields are set.
            foreach (int offset in Enumerable.Range(0, 14))
                Marshal.WriteInt32(state, offset * 4, 0);
            // On a 64-bit layout the notification code sits at 16, the start date's year, month
            // and day at 24, 26 and 30, and the number of months at 40; the handler writes a
            // pointer to its masks at 48.
            Marshal.WriteInt32(state, 16, -747);
            Marshal.WriteInt16(state, 24, 2026);
            Marshal.WriteInt16(state, 26, 10);
            Marshal.WriteInt16(state, 30, 1);
            Marshal.WriteInt32(state, 40, 3);
            // 0x4E is WM_NOTIFY, which delivers the request to the picker.
            Ui.Send(picker, 0x4E, IntPtr.Zero, state);
            IntPtr masks = Marshal.ReadIntPtr(state, 48);
            // Bit n-1 marks day n of each month: 31 October is 1 << 30, November has none, and 5
            // December is 1 << 4.
            Assert.Equal(new[] { 1u << 30, 0u, 1u << 4 }, Enumerable.Range(0, 3).Select(month => (uint)Marshal.ReadInt32(masks, month * 4)));
        }

        [Fact]
        public void GotoAnotherDayKeepsTheTimeTyped()
        {
            // Two frames on the first day, three seconds apart, and one on the next; with
            // LoadDateValues.Last the window opens on 2026-12-02.
            string folder = Ui.Recording("2026-12-01/100000000", "2026-12-01/100003000", "2026-12-02/080000000");
            Ui.Sources(LoadDateValues.Last, Ui.Source(PlaybackInfoType.Classic, "feed1", "Front door", folder));
            window = new PlaybackWindow();
            window.Show();
            var control = Find<PlaybackControl>("PlaybackControls");
            Ui.Find<DateTimePickerEx>(control, "DateControl").Value = Day;
            Ui.Find<DateTimePicker>(control, "TimeControl").Value = Day.AddHours(10).AddSeconds(3);
            Ui.Find<Button>(control, "TimeGoto").PerformClick();
            // Changing the date and going to a typed time lands on that frame, 10:00:03, not on
            // the first frame of the day.
            Assert.Equal(Day.AddHours(10).AddSeconds(3), Playback.FullTime);
        }

        [Fact]
        public void TimelineSnapsToTripwireCrossings()
        {
            Open();
            var timeline = Find<PictureBox>("Timeline");
            // x is the pixel column for 09:01 on a timeline whose width spans 1440 minutes.
            int x = (int)(timeline.ClientSize.Width * (9 * 60 + 1) / 1440.0);
            Ui.Raise(timeline, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, x, 5, 0));
            // The tooltip names the crossing near the pointer, and a click goes to the latest
            // frame at or before it: 09:00:03 for 09:00:03.5.
            Assert.Equal("09:00:03.5 (nearest tripwire crossing)", Ui.Field<ToolTip>(Find<PlaybackControl>("PlaybackControls"), "TimelineToolTip").GetToolTip(timeline));
            Ui.Raise(timeline, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0));
            Assert.Equal(Day.AddHours(9).AddSeconds(3), Playback.FullTime);

            x = (int)(timeline.ClientSize.Width * 15 / 24.0);
            Ui.Raise(timeline, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0));
            // At 15:00 the click lands on the last frame before it, 12:30:05.5, not on the
            // 12:30:04.25 crossing; TimelineTime maps pixel 223 of 446 to the middle of the day.
            Assert.Equal(new DateTime(2026, 12, 1, 12, 30, 5, 500), Playback.FullTime);
            Assert.Equal(TimeSpan.FromHours(12), PlaybackControl.TimelineTime(223, 446));
        }

        [Fact]
        public void ZoomsInPlaceOrByScalingTheWindow()
        {
            Open();
            Click("ToolbarZoomIn");
            // Zoom in keeps a centred 80 percent, so 480 by 360 becomes 384 by 288 at 48, 36, and
            // the image takes that size; zoom out from there returns the full frame, and native
            // clears the zoom.
            Assert.Equal(new Rectangle(48, 36, 384, 288), Playback.Zoom);
            Assert.Equal(new Size(384, 288), Find<PictureBox>("ImageFrame").Image.Size);
            Click("ToolbarZoomOut");
            Assert.Equal(new Rectangle(0, 0, 480, 360), Playback.Zoom);
            Click("ToolbarZoomNative");
            Assert.Equal(Rectangle.Empty, Playback.Zoom);

            // With zoom state 1 the buttons scale the window instead: native shows 480 by 360 and
            // zoom in 600 by 450, a factor of 1.25, while Playback.Zoom stays empty.
            Ui.Send(window, Message("VIEWER_ZOOM_STATE"), (IntPtr)1, IntPtr.Zero);
            var frame = Find<PictureBox>("ImageFrame");
            Click("ToolbarZoomNative");
            Assert.Equal(new Size(480, 360), frame.ClientSize);
            Click("ToolbarZoomIn");
            Assert.Equal(new Size(600, 450), frame.ClientSize);
            Assert.Equal(Rectangle.Empty, Playback.Zoom);
        }

        [Fact]
        public void ShowsAndHidesControlsEnhancementAndTheWireFrame()
        {
            Open();
            var controls = Find<PlaybackControl>("PlaybackControls");
            int height = window.Height;
            Click("ToolbarSettings");
            Assert.False(controls.Visible);
            // Hiding the controls shrinks the window by their height.
            Assert.Equal(height - controls.Height, window.Height);
            Click("ToolbarSettings");
            Assert.True(controls.Visible);

            Click("ToolbarEnhancement");
            Assert.True(Find<GroupBox>("EnhancementGroup").Visible);
            var gamma = Find<TrackBar>("EnhancementGamma");
            gamma.Value = -10;
            Ui.Raise(gamma, "OnScroll", EventArgs.Empty);
            var brightness = Find<TrackBar>("EnhancementBrightness");
            brightness.Value = 5;
            Ui.Raise(brightness, "OnScroll", EventArgs.Empty);
            // Gamma -10 gives Enhancement 0.5 and brightness 5 gives 50; closing the panel resets
            // both to 1 and 0.
            Assert.Equal((0.5f, 50), (Playback.Enhancement, Playback.Brightness));
            Click("ToolbarEnhancement");
            Assert.Equal((1f, 0), (Playback.Enhancement, Playback.Brightness));

            var frame = Find<PictureBoxContainer>("ImageFrame");
            frame.FakeMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            frame.FakeMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            // Two mouse-ups on the frame switch to the wire frame, with no border and no toolbar.
            Assert.True(window.WireFrame);
            Assert.Equal(FormBorderStyle.None, window.FormBorderStyle);
            Assert.False(Find<ToolStrip>("Toolbar").Visible);
        }

        [Fact]
        public void CopiesPrintsAndOpensTheGallery()
        {
            Open();
            string jpeg = Path.Combine(Path.GetTempPath(), "Front door 2026-12-01 09-00-00.000.jpg");
            // The file is deleted first so the check sees the one Copy writes, named from the feed
            // name and the frame time.
            File.Delete(jpeg);
            Click("ToolbarCopy");
            using (var copy = Image.FromFile(jpeg))
                Assert.Equal(new Size(480, 360), copy.Size);
            Assert.True(Clipboard.ContainsImage());

            // Printed by CUPS to its PDF printer, into ~/PDF.
            string printed = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            Directory.CreateDirectory(printed);
            // Printing must show no message and must add a file of 10 kB to 10 MB within 30
            // seconds; the newest file is the one checked.
            int count = Directory.GetFiles(printed).Length;
            Assert.Empty(Ui.Messages(() => Click("ToolbarPrint")));
            Assert.True(Ui.Until(() => Directory.GetFiles(printed).Length > count, 30000));
            Assert.InRange(new FileInfo(Directory.GetFiles(printed).OrderBy(File.GetLastWriteTime).Last()).Length, 10000, 10000000);

            string marker = Path.GetTempFileName(), gallery = Path.GetTempFileName();
            // The gallery program given to the viewer is a shell script that writes its first
            // argument into the marker file, so the test sees the path it was opened with.
            File.WriteAllText(gallery, "#!/bin/sh\necho \"$1\" > " + marker + "\n");
            Process.Start("chmod", "+x " + gallery).WaitForExit();
            // Mono keeps this process's registry in a folder of the test's own.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N")));
            RegistryKey components = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\dorraNo\Components");
            // The viewer reads the gallery path from this registry value; once the value is
            // removed, the same button shows an error message.
            components.SetValue("GalleryViewer", gallery);
            try
            {
                Click("ToolbarGallery");
                Assert.True(Ui.Until(() => File.ReadAllText(marker) != ""));
                Assert.Equal(jpeg, File.ReadAllText(marker).Trim());
                components.DeleteValue("GalleryViewer");
                Assert.StartsWith("There was an error loading the Gallery", Ui.Messages(() => Click("ToolbarGallery")).Single());
            }
            finally
            {
                // The value is removed even when an assertion fails, and false suppresses the
                // error if it is already gone.
                components.DeleteValue("GalleryViewer", false);
            }
        }

        [Fact]
        public void SizesItselfInsideAWorkingAreaBelowATopTaskbar()
        {
            // A taskbar 100 pixels high along the top: Mono keeps the screen's working area in a field.
            var workingArea = typeof(Screen).GetField("workarea", Ui.Hidden);
            Rectangle screen = Screen.PrimaryScreen.Bounds, before = Screen.PrimaryScreen.WorkingArea;
            // The working area is set to start 100 pixels down, and the window is placed 600
            // pixels above the screen's bottom.
            workingArea.SetValue(Screen.PrimaryScreen, Rectangle.FromLTRB(0, 100, screen.Right, screen.Bottom));
            try
            {
                Ui.Sources(LoadDateValues.First, Ui.Source(PlaybackInfoType.Classic, "feed1", "Front door", Path.Combine(Ui.Sample, "feed1")));
                window = new PlaybackWindow { StartPosition = FormStartPosition.Manual, Location = new Point(100, screen.Bottom - 600) };
                window.Show();
                Assert.True(Ui.Until(() => !Ui.Field<bool>(window, "needsInitialSize")));
                // After the initial sizing, the window must lie wholly between the taskbar and the
                // screen's bottom.
                Assert.InRange(window.Top, 100, screen.Bottom - window.Height);
            }
            finally
            {
                // The field is restored so later tests see the real working area.
                workingArea.SetValue(Screen.PrimaryScreen, before);
            }
        }

        [Fact]
        public void PlaysSoundClipsWhenAudioIsOn()
        {
            Open();
            Click("ToolbarAudio");
            Assert.True(Playback.Audio);
            Playback.Time = new TimeSpan(0, 12, 30, 1, 500);
            Click("PlayForwards");
            Assert.True(Ui.Until(() => Playback.FullTime.Second == 3));
            // Playing from 12:30:01.5 past the clip at 12:30:02 starts exactly one SoundPlayer,
            // read from the private sounds list.
            Assert.Single(Ui.Field<List<SoundPlayer>>(Playback, "sounds"));
        }

        [Fact]
        public void AnswersTheConsolesMessages()
        {
            Open(console: (IntPtr)1);
            // A console handle makes the window a sizable tool window kept out of the taskbar.
            Assert.Equal(FormBorderStyle.SizableToolWindow, window.FormBorderStyle);
            Assert.False(window.ShowInTaskbar);

            Ui.Send(window, Message("VIEWER_VISIBLE"), IntPtr.Zero, IntPtr.Zero);
            Assert.False(window.Visible);
            Ui.Send(window, Message("VIEWER_VISIBLE"), (IntPtr)1, IntPtr.Zero);
            Assert.True(window.Visible);
            // VIEWER_GOTO_TIME carries milliseconds of the day in lParam: 12:30:03.2 is 45003200,
            // which lands on 12:30:03, and VIEWER_RELOAD keeps that position.
            Ui.Send(window, Message("VIEWER_GOTO_TIME"), IntPtr.Zero, (IntPtr)(int)new TimeSpan(0, 12, 30, 3, 200).TotalMilliseconds);
            Assert.Equal(new DateTime(2026, 12, 1, 12, 30, 3), Playback.FullTime);
            Ui.Send(window, Message("VIEWER_RELOAD"), IntPtr.Zero, IntPtr.Zero);
            Assert.Equal(new DateTime(2026, 12, 1, 12, 30, 3), Playback.FullTime);

            // The 24 bytes cover the 12 UTF-16 characters of the text; each line splits at its
            // first =, so b gets x=y.
            CopyData(Message("VIEWER_SETTINGS"), Marshal.StringToHGlobalUni("a=1\r\nb=x=y\r\n"), 24);
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "b", "x=y" } }, Ui.Field<Dictionary<string, string>>(window, "settings"));
            IntPtr position = Marshal.AllocHGlobal(16);
            foreach (int i in Enumerable.Range(0, 4))
                Marshal.WriteInt32(position, i * 4, new[] { 30, 40, 520, 560 }[i]);
            // Four ints, 30, 40, 520 and 560, become the window's left, top, width and height.
            CopyData(Message("VIEWER_POSITION2"), position, 16);
            Assert.Equal(new Rectangle(30, 40, 520, 560), window.Bounds);
        }

        /// <summary>
        /// A console message's number, by its name in PlaybackWindow.Messages.
        /// </summary>
        static uint Message(string name) => (uint)typeof(PlaybackWindow).GetNestedType("Messages", Ui.Hidden).GetField(name).GetValue(null);

        void CopyData(uint type, IntPtr data, int size)
        {
            // dwData carries the message type and lpData the payload; the structure is marshalled
            // to unmanaged memory and sent as WM_COPYDATA, whose number is taken from Messages.
            var copy = new User32.COPYDATASTRUCT { dwData = new UIntPtr(type), cbData = (uint)size, lpData = data };
            IntPtr message = Marshal.AllocHGlobal(Marshal.SizeOf(copy));
            Marshal.StructureToPtr(copy, message, false);
            Ui.Send(window, Message("WM_COPYDATA"), IntPtr.Zero, message);
        }

        [Fact]
        public void ResizingKeepsTheImagesAspectRatio()
        {
            Open();
            // The window starts a resize as it would at the beginning of a user drag.
            typeof(Form).GetMethod("OnResizeBegin", Ui.Hidden).Invoke(window, new object[] { EventArgs.Empty });
            Rectangle image = window.RectangleToClient(Find<Panel>("imageContainer").RectangleToScreen(Find<Panel>("imageContainer").ClientRectangle));
            Rectangle bounds = window.Bounds;
            IntPtr drag = Marshal.AllocHGlobal(16);
            foreach (int i in Enumerable.Range(0, 4))
                Marshal.WriteInt32(drag, i * 4, new[] { bounds.Left, bounds.Top, bounds.Right + 80, bounds.Bottom }[i]);

            // 0x0214 is WM_SIZING, and the drag rectangle's right edge has been moved 80 pixels
            // out.
            Message answer = Ui.Send(window, 0x0214, (IntPtr)ResizingEdge.Right, drag);

            Assert.Equal((IntPtr)1, answer.Result);
            // The window answers 1 and moves the bottom edge so the image keeps its 4:3 shape: at
            // 480 by 360, a width of 560 needs a height of 420, which is 60 pixels more.
            Assert.Equal(bounds.Bottom + (int)((image.Width + 80) * 0.75f) - image.Height, Marshal.ReadInt32(drag, 12));
        }
    }
}
