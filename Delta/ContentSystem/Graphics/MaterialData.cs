using Delta.Utilities.Datatypes;

namespace Delta.ContentSystem.Graphics
{
	/// <summary>
	/// How a mesh is drawn: the shader and the maps it uses, by content name ("" for none).
	/// </summary>
	public class MaterialData
	{
		#region Constants
		/// <summary>
		/// Surface colours used until a shader feature sets others.
		/// </summary>
		public static readonly Color DefaultAmbientColor = new Color(0.15f, 0.15f, 0.15f);
		public static readonly Color DefaultDiffuseColor = Color.White;
		#endregion

		#region Properties
		public string ShaderName { get; set; }

		public string DiffuseMapName { get; set; }

		public string LightMapName { get; set; }
		#endregion

		#region Constructor
		public MaterialData()
		{
			ShaderName = "";
			DiffuseMapName = "";
			LightMapName = "";
		}
		#endregion
	}
}
