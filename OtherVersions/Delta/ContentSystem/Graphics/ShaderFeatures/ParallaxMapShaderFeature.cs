/*
 * Shader feature for parallax mapping that needs the LightMap feature and holds one float amount,
 * exposed as a parameter and written as its whole binary form.
 */
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{

	public class ParallaxMapShaderFeature : IShaderFeature, ISaveBinary
	{
		#region Shader Feature Partner

		public ShaderFeatureFlags ShaderFeature
		{
			get
			{
				return ShaderFeatureFlags.ParallaxMap;
			}
		}

		public ShaderFeatureFlags RequiredShaderFeatures
		{
			get
			{
				return ShaderFeatureFlags.LightMap;
			}
		}

		/// <summary>
		/// Default used when the feature is built without a reader; Load overwrites it.
		/// </summary>
		public float ParallaxAmount = 27;

		public Dictionary<string, object> Parameters
		{
			get
			{
				Dictionary<string, object> values = new Dictionary<string, object>();
				// A new dictionary is built on every get, with the key matching the field name.
				values.Add ("ParallaxAmount", ParallaxAmount);
				return values;
			}
		}
		#endregion

		#region Life Time

		public ParallaxMapShaderFeature()
		{
		}
		public ParallaxMapShaderFeature (BinaryReader reader)
		{
			Load (reader);
		}

		#endregion

		/// <summary>
		/// Writes a single 4-byte float, which Load reads back with ReadSingle.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write (ParallaxAmount);
		}
		
		public void Load(BinaryReader reader)
		{
			ParallaxAmount = reader.ReadSingle ();
		}
	}
}
