/*
 * Draws the twelve edges of a box between two corners as 3D lines through the DrawManager
 * singleton. One overload places each edge at minimum plus an offset along size. The other builds
 * the same edges around the box center, rotates them by yaw, pitch and roll, and moves them back,
 * so the box turns about its own center.
 */
using Delta.Utilities.Datatypes;

namespace Delta.Rendering.Basics.Drawing
{
	public static class Box
	{
		public static void DrawOutline(Vector minimum, Vector maximum, Color color)
		{
			// Size is the extent per axis. For minimum (0,0,0) and maximum (2,1,3) it is (2,1,3),
			// and the first line below runs from (0,0,0) to (0,0,3). Each of the 12 edges is drawn
			// once.
			Vector size = maximum - minimum;
			// Draw the bottom
			DrawManager dm = DrawManager.Instance;
			dm.Draw3DLine(minimum, minimum + new Vector(0, 0, size.Z), color);
			dm.Draw3DLine(minimum + new Vector(size.X, 0, 0), minimum + new Vector(size.X, 0, size.Z), color);
			dm.Draw3DLine(minimum + new Vector(size.X, size.Y, 0), minimum + new Vector(size.X, size.Y, size.Z), color);
			dm.Draw3DLine(minimum + new Vector(0, size.Y, 0), minimum + new Vector(0, size.Y, size.Z), color);

			// Draw the top
			dm.Draw3DLine(minimum + new Vector(0, 0, size.Z), minimum + new Vector(0, size.Y, size.Z), color);
			dm.Draw3DLine(minimum + new Vector(0, 0, size.Z), minimum + new Vector(size.X, 0, size.Z), color);
			dm.Draw3DLine(minimum + new Vector(size.X, 0, size.Z), minimum + new Vector(size.X, size.Y, size.Z), color);
			dm.Draw3DLine(minimum + new Vector(0, size.Y, size.Z), minimum + new Vector(size.X, size.Y, size.Z), color);

			// Draw the connecting lines
			dm.Draw3DLine(minimum + new Vector(0, 0, 0), minimum + new Vector(0, size.Y, 0), color);
			dm.Draw3DLine(minimum + new Vector(0, 0, 0), minimum + new Vector(size.X, 0, 0), color);
			dm.Draw3DLine(minimum + new Vector(size.X, 0, 0), minimum + new Vector(size.X, size.Y, 0), color);
			dm.Draw3DLine(minimum + new Vector(0, size.Y, 0), minimum + new Vector(size.X, size.Y, 0), color);
		}

		public static void DrawOutline(Vector minimum, Vector maximum, Color color, Vector rotation)
		{
			Vector size = maximum - minimum;
			// This puts the corner at minus half the size, so the corner list below spans -size/2
			// to +size/2 and the rotation turns about the box center.
			Vector centerBox = -size * 0.5f;
			Vector[] lines = new[]
								{
									// Draw the bottom
									centerBox + new Vector(0,0,0), centerBox + new Vector(0,0, size.Z), 
									centerBox + new Vector(size.X,0,0), centerBox + new Vector(size.X,0,size.Z), 
									centerBox + new Vector(size.X,size.Y,0), centerBox + new Vector(size.X, size.Y, size.Z), 
									centerBox + new Vector(0,size.Y, 0), centerBox + new Vector(0,size.Y,size.Z), 

									// Draw the top
									centerBox + new Vector(0,0, size.Z), centerBox + new Vector(0,size.Y, size.Z), 
									centerBox + new Vector(0,0,size.Z), centerBox + new Vector(size.X,0,size.Z), 
									centerBox + new Vector(size.X,0,size.Z), centerBox + new Vector(size.X,size.Y,size.Z), 
									centerBox + new Vector(0,size.Y,size.Z), centerBox + new Vector(size.X, size.Y, size.Z), 

									// Draw the connecting lines
									centerBox + new Vector(0,0,0), centerBox + new Vector(0,size.Y,0), 
									centerBox + new Vector(0,0,0), centerBox + new Vector(size.X,0,0), 
									centerBox + new Vector(size.X,0,0), centerBox + new Vector(size.X,size.Y,0), 
									centerBox + new Vector(0,size.Y,0), centerBox + new Vector(size.X, size.Y, 0), 
								};
			// The X, Y and Z components of rotation are passed as yaw, pitch and roll, in that
			// order.
			Quaternion rotation3 = Quaternion.CreateFromYawPitchRoll(rotation.X, rotation.Y, rotation.Z);
			var rotationMatrix = Matrix.FromQuaternion(rotation3);
			DrawManager dm = DrawManager.Instance;
			// Lines holds 24 corners read in pairs, so this draws 12 edges. TransformNormal
			// applies only the rotation. Adding minimum - centerBox, which is minimum + size/2,
			// moves the rotated box onto its center: (1,1,1) for corners (0,0,0) and (2,2,2).
			for (int i = 0; i < lines.Length / 2; i++)
			{
				dm.Draw3DLine(Vector.TransformNormal(lines[i * 2], rotationMatrix) + minimum - centerBox, Vector.TransformNormal(lines[i * 2 + 1], rotationMatrix) + minimum - centerBox, color);
			}
		}
	}
}
