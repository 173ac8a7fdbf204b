/*
 * Tests the video window and CodecData against the AVI files they produce. OpenVideo shows a
 * PlaybackWindow on the sample's first feed, opens the owned Video form from the toolbar and
 * points it at a unique temporary file, which Dispose deletes. Create sets the start and end
 * seconds and the codec index, clicks Create and collects any message boxes shown. Chunks parses
 * the written RIFF file, so tests can check its headers, frame chunks and index entries at the
 * standard AVI offsets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AviFile;
using lanleDex.Playback.Viewer;
using Xunit;

namespace lanleDex.Playback.Tests
{
    public class VideoTests : IDisposable
    {
        readonly string file = Path.Combine(Path.GetTempPath(), "video-" + Guid.NewGuid().ToString("N") + ".avi");
        PlaybackWindow window;

        public void Dispose()
        {
            Ui.Close(window);
            File.Delete(file);
        }

        /// <summary>
        /// The AVI's chunks: RIFF and LIST by their form type, the rest by their id, each with
        /// where its data starts and how long it is.
        /// </summary>
        static List<(string Id, int Start, int Size)> Chunks(byte[] avi, int start, int end)
        {
            var chunks = new List<(string, int, int)>();
            // Each step skips the 8-byte header plus the data rounded up to an even length, as
            // RIFF pads odd-sized chunks. For example, a size of 5 advances 14 bytes.
            for (int at = start; at < end; at += 8 + ((BitConverter.ToInt32(avi, at + 4) + 1) & ~1))
            {
                string id = Encoding.ASCII.GetString(avi, at, 4);
                int size = BitConverter.ToInt32(avi, at + 4);
                if (id == "RIFF" || id == "LIST")
                {
                    // A RIFF or LIST is listed by its form type, with data starting after its 12
                    // bytes of id, size and form type. Its children are then parsed recursively
                    // within its bounds, so the result is a flat list in file order.
                    chunks.Add((Encoding.ASCII.GetString(avi, at + 8, 4), at + 12, size - 4));
                    chunks.AddRange(Chunks(avi, at + 12, at + 8 + size));
                }
                else
                    chunks.Add((id, at + 8, size));
            }
            return chunks;
        }

        Video OpenVideo()
        {
            Ui.Sources(LoadDateValues.First, Ui.Source(PlaybackInfoType.Classic, "feed1", "Front door", Path.Combine(Ui.Sample, "feed1")));
            window = new PlaybackWindow();
            window.Show();
            Ui.Button(window, "ToolbarVideo").PerformClick();
            // The video form is taken as the window's only owned form.
            var video = (Video)window.OwnedForms.Single();
            Ui.Find<TextBox>(video, "FileName").Text = file;
            return video;
        }

        static List<string> Create(Video video, int start, int end, int codec)
        {
            Ui.Find<DateTimePicker>(video, "StartTime").Value = new DateTime(2026, 12, 1, 9, 0, start);
            Ui.Find<DateTimePicker>(video, "EndTime").Value = new DateTime(2026, 12, 1, 9, 0, end);
            Ui.Find<ComboBox>(video, "Codec").SelectedIndex = codec;
            return Ui.Messages(() => Ui.Find<Button>(video, "Create").PerformClick());
        }

        [Fact]
        public void VideoWindowWritesAMotionJpegAvi()
        {
            Video video = OpenVideo();
            // Codec index 1 writes motion JPEG. Seconds 2 to 6 must complete with no message box.
            Assert.Empty(Create(video, 2, 6, 1));
            Assert.Equal("The video was written to " + file, Ui.Find<Label>(video, "Status").Text);
            Assert.Equal(100, Ui.Find<ProgressBar>(video, "Progress").Value);

            byte[] avi = File.ReadAllBytes(file);
            var chunks = Chunks(avi, 0, avi.Length);
            // One header list, one stream, five compressed frames and a closing index, in that
            // order.
            Assert.Equal(new[] { "AVI ", "hdrl", "avih", "strl", "strh", "strf", "movi", "00dc", "00dc", "00dc", "00dc", "00dc", "idx1" }, chunks.Select(c => c.Id));
            Assert.Equal(avi.Length - 8, BitConverter.ToInt32(avi, 4));
            var header = chunks.Single(c => c.Id == "avih");
            // The avih fields at 0, 16, 24, 32 and 36 are microseconds per frame, total frames,
            // stream count, width and height. 200000 µs per frame is five frames a second.
            Assert.Equal(new[] { 200000, 5, 1, 480, 360 }, new[] { 0, 16, 24, 32, 36 }.Select(at => BitConverter.ToInt32(avi, header.Start + at)));
            var stream = chunks.Single(c => c.Id == "strh");
            Assert.Equal("vidsMJPG", Encoding.ASCII.GetString(avi, stream.Start, 8));
            // Offset 32 of strh is the stream length in frames. Offset 16 of strf is the bitmap
            // header's compression code.
            Assert.Equal(5, BitConverter.ToInt32(avi, stream.Start + 32));
            Assert.Equal("MJPG", Encoding.ASCII.GetString(avi, chunks.Single(c => c.Id == "strf").Start + 16, 4));

            var movi = chunks.Single(c => c.Id == "movi");
            var index = chunks.Single(c => c.Id == "idx1");
            // Pairs each 00dc chunk with its 16-byte idx1 entry. The entry's offset at 8 counts
            // from the movi form type (movi.Start - 4) to the chunk header, and its length at 12
            // is the data size.
            foreach (var (frame, entry) in chunks.Where(c => c.Id == "00dc").Zip(Enumerable.Range(0, 5), (c, i) => (c, index.Start + i * 16)))
            {
                // Each frame starts with the JPEG start-of-image marker and decodes to 480x360.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, avi.Skip(frame.Start).Take(2));
                Assert.Equal(frame.Start - 8, movi.Start - 4 + BitConverter.ToInt32(avi, entry + 8));
                Assert.Equal(frame.Size, BitConverter.ToInt32(avi, entry + 12));
                using (var image = new Bitmap(new MemoryStream(avi, frame.Start, frame.Size)))
                    Assert.Equal(new Size(480, 360), image.Size);
            }
        }

        [Fact]
        public void VideoWindowShowsTheErrorsOfVideoGeneration()
        {
            Video video = OpenVideo();
            Ui.Find<NumericUpDown>(video, "SizeLimit").Value = 1;
            // Codec 0 writes uncompressed 00db frames of 480 * 360 * 3 = 518,400 bytes each. Three
            // of them make 1,555,200, which matches the start of the size-limit message.
            Assert.StartsWith("The video reached 1,555,", Create(video, 0, 7, 0).Single());
            byte[] avi = File.ReadAllBytes(file);
            Assert.Equal(3, Chunks(avi, 0, avi.Length).Count(c => c.Id == "00db" && c.Size == 480 * 360 * 3));

            Assert.Equal("There are no images between the times specified.", Create(video, 8, 59, 0).Single());
            // When no images fall in range, no file is left behind.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void CodecDataReadsAndWritesItsString()
        {
            // After the four-character code come hex little-endian integers. 05000000 is 5,
            // 4C1D0000 is 0x1D4C = 7500, and 02000000 gives a data size of 2, with ABCD as those
            // two bytes.
            var codec = new CodecData("MJPG" + "05000000" + "4C1D0000" + "00000000" + "02000000" + "ABCD");
            Assert.Equal("MJPG", codec.FccHandler.ToString());
            Assert.Equal(7500, codec.Quality);
            Assert.Equal(2, codec.DataSize);
            Avi.AVICOMPRESSOPTIONS options = codec.GetCompressOptions();
            // The compress options carry the key-frame interval, quality and data size, with
            // stream type vids.
            Assert.Equal((5u, 7500u, 2u, "vids"), (options.dwKeyFrameEvery, options.dwQuality, options.cbParms, new FourCC(options.fccType).ToString()));
            Assert.Equal("MJPG050000004C1D00000000000002000000ABCD", codec.CodecString);

            codec = new CodecData();
            // A new CodecData has an empty string and a zero handler.
            Assert.Equal("", codec.CodecString);
            Assert.Equal(0u, codec.GetCompressOptions().fccHandler);
            codec.FccHandler = new FourCC("MJPG");
            codec.Quality = 9000;
            // 9000 is 0x2328, written little-endian as 28230000, and the other fields stay zero.
            Assert.Equal("MJPG00000000282300000000000000000000", codec.CodecString);
        }
    }
}
