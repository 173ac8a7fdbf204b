using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace dorraNo.IO.Velleman.Tests
{
    /// <summary>
    /// A serial line made of a pseudo-terminal pair (socat): the driver opens BoardEnd, the test
    /// reads what reaches the other end.
    /// </summary>
    sealed class SerialLine : IDisposable
    {
        readonly string folder = Directory.CreateTempSubdirectory("velleman").FullName;
        readonly Process socat;
        readonly FileStream otherEnd;

        public SerialLine()
        {
            socat = Process.Start("socat", $"pty,raw,echo=0,link={folder}/board pty,raw,echo=0,link={folder}/other");
            for (int i = 0; i < 100 && !(File.Exists(BoardEnd) && File.Exists(folder + "/other")); i++)
                Thread.Sleep(50);
            otherEnd = new FileStream(folder + "/other", FileMode.Open, FileAccess.Read);
        }

        public string BoardEnd => folder + "/board";

        /// <summary>
        /// Whether this process holds the board's end open.
        /// </summary>
        public bool BoardEndOpen
        {
            get
            {
                string device = new FileInfo(BoardEnd).LinkTarget;
                return new DirectoryInfo("/proc/self/fd").GetFileSystemInfos().Any(fd => fd.LinkTarget == device);
            }
        }

        public byte[] Read(int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            var reading = System.Threading.Tasks.Task.Run(() =>
            {
                while (read < count)
                    read += otherEnd.Read(data, read, count - read);
            });
            Assert.True(reading.Wait(5000), "only " + read + " of " + count + " bytes arrived");
            return data;
        }

        /// <summary>
        /// The five-byte command as the board receives it: five times over.
        /// </summary>
        public static byte[] FiveTimes(params byte[] command)
        {
            return Enumerable.Repeat(command, 5).SelectMany(c => c).ToArray();
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            otherEnd.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
