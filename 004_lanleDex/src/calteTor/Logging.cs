using System;
using System.IO;

namespace calteTor {
    internal static class Logging
    {

        /// <summary>
        /// Writes a formatted entry to the log file.
        /// </summary>
        /// <param name="text">The text to write.</param>
        public static void LogEntry(string text)
        {
            Logging.LogEntry(text, 0, 0);
        }

        /// <summary>
        /// Writes a formatted entry to the log file.
        /// </summary>
        /// <param name="text">The text to write.</param>
        /// <param name="feature">The feature the entry belongs to.</param>
        /// <param name="status">The status of the entry.</param>
        public static void LogEntry(string text, LogFeatures feature, LogStatus status)
        {
            Logging.LogEntry(text, feature, status, String.Empty);
        }

        /// <summary>
        /// Writes a formatted entry to the log file.
        /// </summary>
        /// <param name="text">The text to write.</param>
        /// <param name="feature">The feature the entry belongs to.</param>
        /// <param name="status">The status of the entry.</param>
        /// <param name="source">Source of the log entry. Usually the method from which the log entry is written (such as MethodBase.GetCurrentMethod())</param>
        public static void LogEntry(string text, LogFeatures feature, LogStatus status, string source)
        {
            string logFilename =
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                "\\i-Catcher Console\\Logs\\";

            // Creating an existing directory does nothing, so this is run on every call.
            Directory.CreateDirectory(logFilename);

            // The date in the name starts a new file each day, for example a name ending in
            // 240315.log.
            logFilename += "i-Catcher Console " + DateTime.Today.ToString("yyMMdd") + ".log";

            // Append mode creates the file if missing, and shared read and write access lets other
            // writers and viewers keep it open at the same time.
            using (System.IO.FileStream fsFileStream = new FileStream(logFilename, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite))
            using (System.IO.TextWriter twTextWriter = new System.IO.StreamWriter(fsFileStream))
            {
                // Feature and status are combined by bitwise OR into one byte shown as two hex
                // digits, so their bit values must not overlap to stay distinguishable.
                byte statusByte = (byte)(((byte)feature | (byte)status));
                string statusText = "(" + statusByte.ToString("X2") + ")";

                // An empty text writes a blank separator line with no time stamp or status.
                if (text == String.Empty)
                {
                    twTextWriter.WriteLine();
                }
                else
                {
                    string logText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + source + "\t" + statusText + " " + text;
                    twTextWriter.WriteLine(logText);
                }
            }
        }
    }

    /// <summary>
    /// Severity sits in the top two bits of the byte, which leaves the low six bits free for a
    /// LogFeatures code.
    /// </summary>
    enum LogStatus : byte
    {
        Unknown,
        Info = 0x40,
        Warning = 0x80,
        Error = 0xC0,
        // A failure that play recovers from is logged with a warning's severity.
        Recoverable = Warning
    }

    /// <summary>
    /// Feature code indices.
    /// </summary>
    enum LogFeatures : byte
    {
        Unknown,

        // Primary features
        System = 0x01,
        State,
        Settings,
        Device,
        Archive,
        WebServer,
        PTZ,
        IO,
        WebView,
        Counter,
        Storage,
        Camera,
        Node,

        // Extended features
        Joystick = 0x10,
        Authentication,
        MobileDevices = 0x13,
        AutoUpdates,
        iDomain,
        PlaybackConsole
    }
}
