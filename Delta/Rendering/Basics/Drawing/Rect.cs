/*
 * Draws rectangles in the 0 to 1 screen range, as four 2D lines or two filled triangles, through
 * the DrawManager singleton, with an optional rotation. The rotated variants let Rectangle.Rotate
 * write the four corners into one shared buffer and then connect them in index order.
 */
using Delta.Utilities.Datatypes;

namespace Delta.Rendering.Basics.Drawing
{
	public static class Rect
	{
		/// <summary>
		/// Every rotated call shares this buffer, so its corners stay valid only until the next
		/// call overwrites them.
		/// </summary>
		private static Point[] rotatedEdgePoints = new Point[4]; // prevent excessive array creation

		public static void DrawOutline(Rectangle rect, Color lineColor)
		{
			// This returns early when the rectangle is wholly off screen. A rect with Left -0.3
			// and Width 0.2 ends at -0.1 and is skipped.
			if (rect.Left >= 1 || rect.Top >= 1 || rect.Left < -rect.Width || rect.Top < -rect.Height)
				return;
			DrawManager dm = DrawManager.Instance;
			dm.Draw2DLine(rect.TopLeft, rect.TopRight, lineColor);
			dm.Draw2DLine(rect.TopRight, rect.BottomRight, lineColor);
			dm.Draw2DLine(rect.BottomRight, rect.BottomLeft, lineColor);
			dm.Draw2DLine(rect.BottomLeft, rect.TopLeft, lineColor);
		}

		public static void DrawOutline(Rectangle rect, Color lineColor, float rotation)
		{
			// The off-screen test uses the unrotated bounds.
			if (rect.Left >= 1 || rect.Top >= 1 || rect.Left < -rect.Width || rect.Top < -rect.Height)
				return;
			rect.Rotate(rotation, rotatedEdgePoints);
			DrawManager dm = DrawManager.Instance;
			dm.Draw2DLine(rotatedEdgePoints[0], rotatedEdgePoints[1], lineColor);
			dm.Draw2DLine(rotatedEdgePoints[1], rotatedEdgePoints[2], lineColor);
			dm.Draw2DLine(rotatedEdgePoints[2], rotatedEdgePoints[3], lineColor);
			dm.Draw2DLine(rotatedEdgePoints[3], rotatedEdgePoints[0], lineColor);
		}

		public static void DrawFilled(Rectangle rect, Color color)
		{
			if (rect.Left >= 1 || rect.Top >= 1 || rect.Left < -rect.Width || rect.Top < -rect.Height)
				return;
			DrawManager dm = DrawManager.Instance;
			// The two triangles share the diagonal from TopLeft to BottomRight.
			dm.DrawPolygon(rect.TopLeft, rect.BottomRight, rect.TopRight, color);
			dm.DrawPolygon(rect.TopLeft, rect.BottomLeft, rect.BottomRight, color);
		}

		public static void DrawFilled(Rectangle rect, Color color, float rotation)
		{
			if (rect.Left >= 1 || rect.Top >= 1 || rect.Left < -rect.Width || rect.Top < -rect.Height)
				return;
			rect.Rotate(rotation, rotatedEdgePoints);
			DrawManager dm = DrawManager.Instance;
			// Corners 0 and 2 are opposite, because the outline runs 0-1-2-3, so the 0-2 diagonal
			// splits the rotated quad into two triangles.
			dm.DrawPolygon(rotatedEdgePoints[0], rotatedEdgePoints[2], rotatedEdgePoints[1], color);
			dm.DrawPolygon(rotatedEdgePoints[0], rotatedEdgePoints[3], rotatedEdgePoints[2], color);
		}
	}
}
