/*
 * Draws circles as line strips or triangle fans through the DrawManager singleton, in 2D screen
 * space and in the 3D XY plane. The 2D methods reuse offset arrays cached per radius, while the 3D
 * fill builds 32 points on each call. Each point is radius times (sin, cos) of an angle stepping
 * from 0 up to 360, so the last point meets the first and closes the shape.
 */
using System.Collections.Generic;
using System;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.Rendering.Basics.Drawing
{
	public static class Circle
	{
		public static int MaxCirclePoints = 64;
		/// <summary>
		/// This is keyed by the exact radius float, so each distinct radius adds one array; nothing
		/// here removes entries.
		/// </summary>
		static Dictionary<float, Point[]> cachedSinCosValues = new Dictionary<float, Point[]>();

		private static Point[] GrabCachedCirclePoints(float radius)
		{
			// The point count grows with radius. For radius 0.1, max(0.27, 0.1) * 64 = 17.28,
			// truncated to 17 points, which gives an angle step of 360/16 = 22.5 and 16 segments.
			int circlePoints = (int)(MaxCirclePoints * Math.Max(0.22f + radius / 2f, radius));
			float addSize = 360f / (circlePoints - 1);

			Point[] sinCosValues;
			if (!cachedSinCosValues.TryGetValue(radius, out sinCosValues))
			{
				sinCosValues = new Point[circlePoints];
				for (int i = 0; i < circlePoints; i++)
				{
					var x = addSize * i;
					sinCosValues[i] = radius * new Point(MathHelper.Sin(x), MathHelper.Cos(x));
				}
				cachedSinCosValues.Add(radius, sinCosValues);
			}

			return sinCosValues;
		}

		public static Vector[] GetCirclePoints(Vector center, float radius, int numberOfCirclePoints = 32)
		{
			// The step divides 360 by count - 1, so at least two points are needed; with the
			// default of 32 the step is about 11.6.
			var addSize = 360f / (numberOfCirclePoints - 1);
			Vector[] returnValues = new Vector[numberOfCirclePoints];
			for (int i = 0; i < numberOfCirclePoints; i++)
			{
				var x = addSize * i;
				returnValues[i] = center + radius * new Vector(MathHelper.Sin(x), MathHelper.Cos(x), 0);
			}
			return returnValues;
		}

		public static void DrawOutline(Point screenPosition, float radius, Color circleColor)
		{
			// This skips circles that lie wholly outside the 0 to 1 screen range, such as a center
			// at X = 1.2 with radius 0.1.
			if (screenPosition.X > 1 + radius || screenPosition.Y > 1 + radius || screenPosition.X < -radius ||
				screenPosition.Y < -radius)
				return;

			var circlePoints = GrabCachedCirclePoints(radius);

			// Draw the 2D circle
			Point previous = screenPosition;
			previous.X += circlePoints[0].X;
			previous.Y += circlePoints[0].Y;
			Point current = screenPosition;

			DrawManager dm = DrawManager.Instance;
			for (int i = 1; i < circlePoints.Length; i++)
			{
				current.X = screenPosition.X + circlePoints[i].X;
				current.Y = screenPosition.Y + circlePoints[i].Y;
				dm.Draw2DLine(previous, current, circleColor);
				previous = current;
			}
		}

		public static void DrawFilled(Point screenPosition, float radius, Color circleColor)
		{
			if (screenPosition.X > 1 + radius || screenPosition.Y > 1 + radius || screenPosition.X < -radius ||
				screenPosition.Y < -radius)
				return;

			var circlePoints = GrabCachedCirclePoints(radius);

			// Draw the 2D circle
			Point previous = screenPosition;
			previous.X += circlePoints[0].X;
			previous.Y += circlePoints[0].Y;
			Point current = screenPosition;

			DrawManager dm = DrawManager.Instance;
			for (int i = 1; i < circlePoints.Length; i++)
			{
				current.X = screenPosition.X + circlePoints[i].X;
				current.Y = screenPosition.Y + circlePoints[i].Y;
				// Each triangle fans out from the center to two neighbouring rim points.
				dm.DrawPolygon(screenPosition, previous, current, circleColor);
				previous = current;
			}
		}

		public static void DrawFilled(Vector center, float radius, Color circleColor)
		{
			var circlePoints = GetCirclePoints(center, radius, 32);

			// Draw the 3D circle
			var previous = center;
			previous.X = circlePoints[0].X;
			previous.Y = circlePoints[0].Y;
			previous.Z = circlePoints[0].Z;
			var current = center;

			DrawManager dm = DrawManager.Instance;
			for (int i = 1; i < circlePoints.Length; i++)
			{
				current.X = circlePoints[i].X;
				current.Y = circlePoints[i].Y;
				current.Z = circlePoints[i].Z;
				// This is the same fan as the 2D fill, but the vertex order is previous, center,
				// current, and there is no off-screen test.
				dm.DrawPolygon(previous, center, current, circleColor);
				previous = current;
			}
		}
	}
}
