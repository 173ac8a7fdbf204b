using System;
using System.Drawing;

namespace lanleDex.Playback
{
	/// <summary>
	/// A line drawn across the timeline at a time of day.
	/// </summary>
	public class TimelineMarker
	{
		public readonly DateTime Time;
		public readonly Color Colour;

		public TimelineMarker(DateTime time, Color colour)
		{
			Time = time;
			Colour = colour;
		}
	}

	public static class Timeline
	{
		/// <summary>
		/// Draws a day as a bar, one value a minute: white where nothing was recorded, blue where
		/// frames were and red where motion was, with the markers drawn over it.
		/// </summary>
		public static Image TimelineImage(int[] data, Size size, TimelineMarker[] markers)
		{
			var image = new Bitmap(Math.Max(size.Width, 1), Math.Max(size.Height, 1));
			using (Graphics g = Graphics.FromImage(image))
			{
				g.Clear(Color.White);
				for (int minute = 0; minute < data.Length; minute++)
				{
					if (data[minute] == 0)
						continue;
					int left = minute * image.Width / data.Length;
					int right = Math.Max((minute + 1) * image.Width / data.Length, left + 1);
					g.FillRectangle(data[minute] == 2 ? Brushes.Red : Brushes.RoyalBlue, left, 0, right - left, image.Height);
				}
				foreach (TimelineMarker marker in markers)
				{
					int x = (int)(marker.Time.TimeOfDay.TotalDays * image.Width);
					using (var pen = new Pen(marker.Colour))
						g.DrawLine(pen, x, 0, x, image.Height);
				}
			}
			return image;
		}
	}
}
