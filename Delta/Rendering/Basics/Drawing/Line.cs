using Delta.Utilities.Datatypes;

namespace Delta.Rendering.Basics.Drawing
{
	/// <summary>
	/// Draws a 3D line through the DrawManager, for example a bone of a skeleton.
	/// </summary>
	public static class Line
	{
		public static void Draw(Vector start, Vector end, Color color)
		{
			DrawManager.Instance.Draw3DLine(start, end, color);
		}
	}
}
