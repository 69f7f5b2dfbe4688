using Delta.Graphics;
using Delta.Rendering.Enums;
using Delta.Utilities.Datatypes;

namespace Delta.Rendering
{
	/// <summary>
	/// A material whose quads carry a color (the shader multiplies the image with it); 3D quads
	/// are turned towards the camera as billboardMode says.
	/// </summary>
	public abstract class BaseMaterialColored : BaseMaterial
	{
		#region Variables
		/// <summary>
		/// How 3D quads of this material turn: every axis towards the camera until set.
		/// </summary>
		public BillboardMode billboardMode = BillboardMode.AllAxes;
		#endregion

		#region Properties
		/// <summary>
		/// The color the quads are drawn with, white until set.
		/// </summary>
		public Color BlendColor { get; set; }
		#endregion

		#region Constructor
		protected BaseMaterialColored(string setDiffuseMapName, Shader setShader)
			: base(setDiffuseMapName, setShader)
		{
			BlendColor = Color.White;
		}
		#endregion
	}
}
