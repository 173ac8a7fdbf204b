/*
 * Runs the test assembly itself as a child mono process whose Main is CommandLineHarness. Without
 * HARNESS_START the child reads its own arguments through Program's non-public ProcessCommandLine;
 * with it set, the child runs Program.Main. Either way it prints the message boxes raised, the
 * verdict and Program's static settings as lines. Run starts that child and returns its output
 * lines, so each case starts with fresh static state.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using lanleDex.Playback.Viewer;
using Xunit;

namespace lanleDex.Playback.Tests
{
    /// <summary>
    /// Run as "mono lanleDex.Playback.Tests.exe arguments": reads the arguments as the viewer's
    /// command line and prints what the viewer would do with them; with HARNESS_START set, starts
    /// the viewer on them, answers its message boxes and prints them and its exit code.
    /// </summary>
    static class CommandLineHarness
    {
        static void Main()
        {
            if (Environment.GetEnvironmentVariable("HARNESS_START") != null)
            {
                // Message texts are printed only after the action returns, so the exit line comes
                // first in the output.
                foreach (string message in Ui.Messages(() => Console.WriteLine("exit " + Program.Main()), after: 0))
                    Console.WriteLine("message: " + message);
                return;
            }
            bool accepted = false;
            // ProcessCommandLine is invoked with no arguments, yet its result follows the child's
            // arguments, so it reads the command line the child was started with.
            foreach (string message in Ui.Messages(() => accepted = (bool)typeof(Program).GetMethod("ProcessCommandLine", Ui.Hidden).Invoke(null, null), after: 0))
                Console.WriteLine("message: " + message);
            Console.WriteLine(accepted ? "accepted" : "refused");
            foreach (PlaybackInfo info in Program.Info)
                Console.WriteLine(info.Type + " " + String.Join(",", info.Params) + " " + info.FeedID + " " + info.FeedName);
            // For "/m /d newest /c 42" this prints "Last <today> True 42": LoadDate, the requested
            // date, ForceSync and ConsoleHandle.
            Console.WriteLine(Program.LoadDate + " " + Program.LoadDateRequested.ToString("yyyy-MM-dd") + " " + Program.ForceSync + " " + Program.ConsoleHandle);
        }
    }

    public class CommandLineTests
    {
        static string[] Run(string arguments, bool start = false)
        {
            var info = new ProcessStartInfo("mono", "lanleDex.Playback.Tests.exe " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            if (start)
                info.EnvironmentVariables["HARNESS_START"] = "1";
            var harness = Process.Start(info);
            // A start that never ends is stopped, and prints no exit code.
            if (!harness.WaitForExit(30000))
                harness.Kill();
            string output = harness.StandardOutput.ReadToEnd();
            // Empty entries are dropped, so blank output lines never count as lines.
            return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void ReadsSourcesFeedsAndOptions()
        {
            // Switches may start with / or -, values may be quoted, and runs of spaces are
            // ignored; "/d newest" sets Last with today's date, which is masked so the expected
            // line stays fixed.
            Assert.Equal(new[] {
                "accepted",
                "Source store,cam 1 id1 Front door",
                "Auto folder id2 Yard",
                "Last 0001-01-01 True 42" },
                Run("/f id1 \"Front door\" /s store \"cam 1\" -p   folder /f id2 Yard /m /d newest /c 42").Select(line => line.Replace(DateTime.Today.ToString("yyyy-MM-dd"), "0001-01-01")));
            Assert.Equal(new[] { "accepted", "Remote http://server,JPEG feed Feed", "Specific 2026-12-01 False 0" }, Run("/r http://server JPEG /f feed Feed /d 2026-12-01"));
            // A remote source with no stream type is given MJPEG; only the First token of the last
            // line is checked.
            Assert.Equal(new[] { "accepted", "Remote http://server,MJPEG feed Feed", "First" }, Run("-r http://server -f feed Feed -d first").Select(line => line.Split(' ')[0] == "First" ? "First" : line));
        }

        [Theory]
        [InlineData("/s store cam /o folder", "You can only specify one classic playback type.")]
        [InlineData("/o folder /r http://server", "You can only specify one remote playback type.")]
        [InlineData("/r http://server mpeg2", "Invalid remote stream type.")]
        [InlineData("/s store", "You need to specify both a playback source type and a folder.")]
        [InlineData("/o folder /f id", "You need to specify both a feed ID and a name.")]
        [InlineData("/d someday", "The date to load must be a recognisable date format.")]
        [InlineData("/x", "Invalid parameter: /x")]
        public void RefusesWhatItCannotUse(string arguments, string message)
        {
            string[] output = Run(arguments);
            // The refusal's message box comes first, then the verdict.
            Assert.Equal("message: " + message, output[0]);
            Assert.Equal("refused", output[1]);
        }

        [Fact]
        public void ARefusedStartShowsWhyAndExits()
        {
            string[] output = Run("/r http://127.0.0.1:18609 /f feed1 A", true);
            Assert.Equal("exit 0", output.FirstOrDefault());
            // Main still returns 0 after the load problem, and exactly one message line follows
            // the exit line.
            Assert.Equal("message: There was a problem loading the playback:", output.Skip(1).Single(line => line.StartsWith("message:")).TrimEnd());
        }

        [Fact]
        public void ShowsItsUsage()
        {
            Assert.StartsWith("message: Playback.exe [/c hwnd] [/m]", Run("/?")[0]);
        }

        [Fact]
        public void SplitsAtUnquotedSpaces()
        {
            // Quotes group words and are stripped, a doubled quote inside quotes becomes one
            // quote, and repeated spaces yield no empty items.
            Assert.Equal(new[] { "a", "b c", "d", "say \"hi\"" }, calteTor.CommandLine.ParseCommand("a  \"b c\" d \"say \"\"hi\"\"\""));
        }
    }
}
