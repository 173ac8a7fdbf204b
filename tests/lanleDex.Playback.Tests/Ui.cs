using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using lanleDex.Playback.Viewer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lanleDex.Playback.Tests
{
    /// <summary>
    /// Drives the viewer's forms as a user would: by their controls' names, pumping messages.
    /// </summary>
    static class Ui
    {
        public const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static Exception failure;

        /// <summary>
        /// An exception in a handler fails the test that pumps it, but for the X events that Mono
        /// still holds of windows closed before (ObjectDisposedException): they would make it end
        /// the application.
        /// </summary>
        static Ui()
        {
            Application.ThreadException += (sender, e) => failure = e.Exception is ObjectDisposedException ? failure : e.Exception;
        }

        public static string Sample => Path.Combine(Repo, "stubs", "recording");

        public static string Repo
        {
            get
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(folder, "dorraNo.slnx")))
                    folder = Path.GetDirectoryName(folder);
                return folder;
            }
        }

        /// <summary>
        /// Pumps messages until the condition holds; false if it doesn't within the time.
        /// </summary>
        public static bool Until(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                try
                {
                    Application.DoEvents();
                }
                catch (ObjectDisposedException)
                {
                }
                if (failure != null)
                {
                    Exception e = failure;
                    failure = null;
                    throw new Exception("A handler failed", e);
                }
                Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>
        /// Closes a form once Mono has handled the events of its windows, which it can't after.
        /// </summary>
        public static void Close(Form form)
        {
            if (form == null)
                return;
            Until(() => false, 200);
            form.Close();
            Until(() => false, 100);
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        public static ToolStripButton Button(Control root, string name)
        {
            return root.Controls.Find(name.StartsWith("Toolbar") ? "Toolbar" : "ControlsToolbar", true).OfType<ToolStrip>().Select(strip => strip.Items[name]).OfType<ToolStripButton>().Single();
        }

        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, Hidden) == null)
                type = type.BaseType;
            return (T)type.GetField(name, Hidden).GetValue(owner);
        }

        /// <summary>
        /// Calls a control's own handler of an event, as the control does when it happens.
        /// </summary>
        public static void Raise(Control control, string handler, EventArgs e)
        {
            control.GetType().GetMethod(handler, Hidden).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Hands a window message to the control's WndProc; returns the message as handled.
        /// </summary>
        public static Message Send(Control control, uint message, IntPtr wParam, IntPtr lParam)
        {
            var args = new object[] { Message.Create(control.Handle, (int)message, wParam, lParam) };
            control.GetType().GetMethod("WndProc", Hidden).Invoke(control, args);
            return (Message)args[0];
        }

        /// <summary>
        /// Runs the action and pumps a while after it, answering every message box shown meanwhile;
        /// returns their texts.
        /// </summary>
        public static List<string> Messages(Action action, DialogResult answer = DialogResult.OK, int after = 300)
        {
            var texts = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 20 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm" && form.Visible).ToList())
                {
                    texts.Add((string)box.GetType().GetField("msgbox_text", Hidden).GetValue(box));
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            try
            {
                action();
                Until(() => false, after);
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }

        /// <summary>
        /// Sets the command line's results as Program does, one source each.
        /// </summary>
        public static void Sources(LoadDateValues loadDate, params PlaybackInfo[] sources)
        {
            Program.Info.Clear();
            Program.Info.AddRange(sources);
            Program.LoadDate = loadDate;
            Program.ConsoleHandle = IntPtr.Zero;
        }

        public static PlaybackInfo Source(PlaybackInfoType type, string feedID, string feedName, params string[] parameters)
        {
            return new PlaybackInfo(type, parameters) { FeedID = feedID, FeedName = feedName };
        }

        /// <summary>
        /// A recording in a new folder: each name is a day's frame, "yyyy-MM-dd/HHmmssfff[m]",
        /// a 64x48 JPEG whose red level tells the frame's place in the list.
        /// </summary>
        public static string Recording(params string[] frames)
        {
            string folder = Path.Combine(Path.GetTempPath(), "recording-" + Guid.NewGuid().ToString("N"));
            for (int i = 0; i < frames.Length; i++)
            {
                string file = Path.Combine(folder, frames[i] + ".jpg");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (var frame = new Bitmap(64, 48))
                {
                    using (Graphics g = Graphics.FromImage(frame))
                        g.Clear(Color.FromArgb(i * 20 % 256, 128, 64));
                    frame.Save(file, ImageFormat.Jpeg);
                }
            }
            return folder;
        }

        /// <summary>
        /// The place in the recording's list of the frame that the image shows.
        /// </summary>
        public static int Frame(Image image)
        {
            return (int)Math.Round(((Bitmap)image).GetPixel(image.Width / 2, image.Height / 2).R / 20.0);
        }

        /// <summary>
        /// The recording server on a port of this machine, serving the sample store.
        /// </summary>
        public static Process Server(int port, int idleSeconds)
        {
            var server = Process.Start(new ProcessStartInfo("mono", "RecordingServer.exe \"" + Sample + "\" 127.0.0.1:" + port + " " + idleSeconds)
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            Assert.True(Until(() =>
            {
                try
                {
                    new System.Net.WebClient().DownloadString("http://127.0.0.1:" + port + "/session");
                    return true;
                }
                catch (System.Net.WebException)
                {
                    return false;
                }
            }, 20000));
            return server;
        }
    }
}
