using Delta.Utilities.Datatypes;

namespace Delta.Rendering
{
	/// <summary>
	/// The one directional light of the 3D scene. Materials hand Direction to their shaders
	/// (DirectionalLightDirection) when they draw; the free camera turns it while dragging.
	/// </summary>
	public static class Light
	{
		#region Variables
		/// <summary>
		/// The light of the tech demo levels: from above, a little from the front left. It is not
		/// normalized, so it also serves as the light's position.
		/// </summary>
		public static readonly Vector SolvazaTechDemoLightDirection = new Vector(-1f, 1f, 2f);

		/// <summary>
		/// Direction the light comes from, normalized. A field, so Direction.Normalize() changes
		/// the light itself.
		/// </summary>
		public static Vector Direction = Vector.Normalize(SolvazaTechDemoLightDirection);
		#endregion

		#region Properties
		/// <summary>
		/// Where the light is, for example the origin of the shadow map's projection.
		/// </summary>
		public static Vector Position { get; set; }
		#endregion

		#region Constructor
		static Light()
		{
			Position = SolvazaTechDemoLightDirection;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Turns the direction by rotation.X degrees around the up axis (Z) and by rotation.Y
		/// degrees around the right axis (X), as dragging turns the free camera.
		/// </summary>
		public static void RotateDirection(Point rotation)
		{
			Matrix aroundUp = Matrix.CreateRotationZ(-rotation.X);
			Matrix aroundRight = Matrix.CreateRotationX(-rotation.Y);
			Matrix turn = Matrix.Identity;
			Matrix.Multiply(ref aroundRight, ref aroundUp, ref turn);
			Direction = Vector.Normalize(Vector.TransformNormal(Direction, turn));
		}
		#endregion
	}
}
