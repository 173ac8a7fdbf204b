/*
 * Carries a rectangle and the ResizingEdge it concerns. Edge is fixed at construction, while
 * Bounds and BoundsChanged are writable, so a receiver can replace the rectangle and flag that it
 * did.
 */
using System;
using System.Drawing;

namespace calteTor
{
	class ResizingEventArgs : EventArgs
	{
		Rectangle bounds;
		ResizingEdge edge;
		bool boundsChanged;

		public ResizingEventArgs(Rectangle bounds, ResizingEdge edge)
		{
			this.bounds = bounds;
			this.edge = edge;
		}

		public Rectangle Bounds { get { return bounds; } set { bounds = value; } }
		public ResizingEdge Edge { get { return edge; } }
		public bool BoundsChanged { get { return boundsChanged; } set { boundsChanged = value; } }
	}
}
