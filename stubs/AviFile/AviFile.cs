// Stand-in for the AVI file wrapper over Windows' AVI library: the members that the viewer and
// the recording server call. It writes a real RIFF AVI with one video stream, uncompressed
// 24-bit or Motion JPEG, each frame to the file as it is added and the index on Close.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace AviFile
{
	public static class Avi
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct AVICOMPRESSOPTIONS
		{
			public uint fccType;
			public uint fccHandler;
			public uint dwKeyFrameEvery;
			public uint dwQuality;
			public uint dwBytesPerSecond;
			public uint dwFlags;
			public IntPtr lpFormat;
			public uint cbFormat;
			public IntPtr lpParms;
			public uint cbParms;
			public uint dwInterleaveEvery;
		}

		/// <summary>
		/// Packs four characters, the first in the lowest byte; a shorter string is padded with
		/// spaces.
		/// </summary>
		public static int mmioStringToFOURCC(string sz, int uFlags)
		{
			byte[] code = Encoding.ASCII.GetBytes((sz + "    ").Substring(0, 4));
			return BitConverter.ToInt32(code, 0);
		}
	}

	public class AviManager
	{
		// Where the fields that Close fills in lie in the file.
		const int TotalFramesOffset = 48;
		const int StreamLengthOffset = 140;
		const int MoviSizeOffset = 216;
		const int MoviOffset = 220;

		private readonly FileStream file;
		private readonly BinaryWriter writer;
		private readonly MemoryStream index = new MemoryStream();
		private int frames;

		/// <summary>
		/// Creates the file; opening an existing one to read isn't done here.
		/// </summary>
		public AviManager(string fileName, bool open)
		{
			if (open)
				throw new NotSupportedException("Reading AVI files isn't supported.");
			file = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
			writer = new BinaryWriter(file);
		}

		public VideoStream AddVideoStream(bool isCompressed, double frameRate, Bitmap firstFrame)
		{
			return AddStream(0, 0, frameRate, firstFrame);
		}

		/// <summary>
		/// A compressed stream: only Motion JPEG (MJPG) is installed, at the options' quality.
		/// </summary>
		public VideoStream AddVideoStream(Avi.AVICOMPRESSOPTIONS options, double frameRate, Bitmap firstFrame)
		{
			if (options.fccHandler != (uint)Avi.mmioStringToFOURCC("MJPG", 0))
				throw new InvalidOperationException("The compressor " + Encoding.ASCII.GetString(BitConverter.GetBytes(options.fccHandler)) + " is not installed.");
			return AddStream(options.fccHandler, Math.Min(100, options.dwQuality / 100), frameRate, firstFrame);
		}

		private VideoStream AddStream(uint handler, uint quality, double frameRate, Bitmap firstFrame)
		{
			int width = firstFrame.Width, height = firstFrame.Height;
			var stream = new VideoStream(this, handler, quality);
			Chunk("RIFF", 0);
			Text("AVI ");
			Chunk("LIST", 192);
			Text("hdrl");
			Chunk("avih", 56);
			foreach (uint value in new uint[] { (uint)(1000000 / frameRate), 0, 0, 0x10 /* has an index */, 0, 0, 1, 0, (uint)width, (uint)height, 0, 0, 0, 0 })
				writer.Write(value);
			Chunk("LIST", 116);
			Text("strl");
			Chunk("strh", 56);
			Text("vids");
			writer.Write(handler);
			foreach (uint value in new uint[] { 0, 0, 0, 1000, (uint)Math.Round(frameRate * 1000), 0, 0, 0, uint.MaxValue, 0 })
				writer.Write(value);
			foreach (short value in new short[] { 0, 0, (short)width, (short)height })
				writer.Write(value);
			Chunk("strf", 40);
			writer.Write(40);
			writer.Write(width);
			writer.Write(height);
			writer.Write((short)1);
			writer.Write((short)24);
			writer.Write(handler);
			writer.Write(stream.Stride(width) * height);
			writer.Write(new byte[16]);
			Chunk("LIST", 0);
			Text("movi");
			stream.AddFrame(firstFrame);
			return stream;
		}

		/// <summary>
		/// Writes a frame's data as a chunk at the end of the file and notes it in the index.
		/// </summary>
		internal void WriteFrame(string id, byte[] data)
		{
			var entry = new BinaryWriter(index);
			entry.Write(Encoding.ASCII.GetBytes(id));
			entry.Write(0x10);
			entry.Write((int)file.Position - MoviOffset);
			entry.Write(data.Length);
			Chunk(id, data.Length);
			writer.Write(data);
			if (data.Length % 2 == 1)
				writer.Write((byte)0);
			writer.Flush();
			frames++;
		}

		/// <summary>
		/// Writes the index and the sizes and counts that depend on the frames, and closes the
		/// file.
		/// </summary>
		public void Close()
		{
			if (frames > 0)
			{
				int moviSize = (int)file.Position - MoviOffset;
				Chunk("idx1", (int)index.Length);
				index.WriteTo(file);
				foreach (int[] field in new[] { new[] { 4, (int)file.Length - 8 }, new[] { TotalFramesOffset, frames }, new[] { StreamLengthOffset, frames }, new[] { MoviSizeOffset, moviSize } })
				{
					file.Position = field[0];
					writer.Write(field[1]);
				}
			}
			writer.Flush();
			file.Dispose();
		}

		private void Chunk(string id, int size)
		{
			Text(id);
			writer.Write(size);
		}

		private void Text(string fourCC)
		{
			writer.Write(Encoding.ASCII.GetBytes(fourCC));
		}
	}

	public class VideoStream
	{
		private readonly AviManager file;
		private readonly uint handler;
		private readonly uint quality;

		internal VideoStream(AviManager file, uint handler, uint quality)
		{
			this.file = file;
			this.handler = handler;
			this.quality = quality;
		}

		internal int Stride(int width)
		{
			return (width * 3 + 3) & ~3;
		}

		/// <summary>
		/// Adds a frame: a JPEG for Motion JPEG, else its 24-bit rows from the bottom up.
		/// </summary>
		public void AddFrame(Bitmap frame)
		{
			if (handler != 0)
			{
				var jpeg = new MemoryStream();
				var parameters = new EncoderParameters(1);
				parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
				frame.Save(jpeg, ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid), parameters);
				file.WriteFrame("00dc", jpeg.ToArray());
				return;
			}
			BitmapData data = frame.LockBits(new Rectangle(0, 0, frame.Width, frame.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			int stride = Stride(frame.Width);
			var rows = new byte[stride * frame.Height];
			for (int y = 0; y < frame.Height; y++)
				Marshal.Copy(data.Scan0 + y * data.Stride, rows, (frame.Height - 1 - y) * stride, frame.Width * 3);
			frame.UnlockBits(data);
			file.WriteFrame("00db", rows);
		}
	}
}
