/*
 * Shader feature for fog that needs the Basic feature and holds a color, start and end values and
 * lower and upper limits on the fog value. Parameters exposes all five under their field names,
 * and Save and Load put them in a stream in a fixed order.
 */
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{

	public class FogShaderFeature : IShaderFeature, ISaveBinary
	{
		#region Shader Feature Partner

		public ShaderFeatureFlags ShaderFeature
		{
			get
			{
				return ShaderFeatureFlags.Fog;
			}
		}

		public ShaderFeatureFlags RequiredShaderFeatures
		{
			get
			{
				return ShaderFeatureFlags.Basic;
			}
		}

		/// <summary>
		/// Default settings for a feature built without a reader; Load overwrites all five.
		/// </summary>
		public Color FogColor = new Color(.6f,.3f,.3f);
		public float FogStart = 10;
		public float FogEnd = 75;
		
		public float MinimumFogValue = 0.15f;
		public float MaximumFogValue = 0.9f;

		public Dictionary<string, object> Parameters
		{
			get
			{
				Dictionary<string, object> values = new Dictionary<string, object>();
				// A new dictionary is built on every get, so later changes to the fields show up
				// only in later gets.
				values.Add ("FogColor", FogColor);
				values.Add ("FogStart", FogStart);
				values.Add ("FogEnd", FogEnd);
				values.Add ("MinimumFogValue", MinimumFogValue);
				values.Add ("MaximumFogValue", MaximumFogValue);
				return values;
			}
		}
		#endregion

		#region Life Time

		public FogShaderFeature()
		{
		}
		public FogShaderFeature (BinaryReader reader)
		{
			Load (reader);
		}

		#endregion

		/// <summary>
		/// The order is color, start, end, minimum, maximum, each float as 4 bytes; Load must read
		/// them in the same order or the values shift into the wrong fields.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			FogColor.Save (writer);
			writer.Write (FogStart);
			writer.Write (FogEnd);
			writer.Write (MinimumFogValue);
			writer.Write (MaximumFogValue);
		}
		
		public void Load(BinaryReader reader)
		{
			// Load is called on the existing field, so the stored color replaces the default in
			// place.
			FogColor.Load (reader);
			FogStart = reader.ReadSingle ();
			FogEnd = reader.ReadSingle ();
			MinimumFogValue = reader.ReadSingle ();
			MaximumFogValue = reader.ReadSingle ();
		}
	}
}
