/*
 * Shader feature for a Fresnel effect that, unlike most features here, needs Specular rather than
 * Basic. It holds a power and a factor, exposes both as parameters and serializes them as two
 * floats.
 */
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{

	public class FresnelShaderFeature : IShaderFeature, ISaveBinary
	{
		#region Shader Feature Partner

		public ShaderFeatureFlags ShaderFeature
		{
			get
			{
				return ShaderFeatureFlags.Fresnel;
			}
		}

		public ShaderFeatureFlags RequiredShaderFeatures
		{
			get
			{
				return ShaderFeatureFlags.Specular;
			}
		}

		/// <summary>
		/// Defaults used when built without a reader; Load overwrites both.
		/// </summary>
		public float FresnelPower = 10;
		public float FresnelFactor = 2;

		public Dictionary<string, object> Parameters
		{
			get
			{
				Dictionary<string, object> values = new Dictionary<string, object>();
				// A new dictionary is built on every get, with keys that match the field names.
				values.Add ("FresnelPower", FresnelPower);
				values.Add ("FresnelFactor", FresnelFactor);
				return values;
			}
		}
		#endregion

		#region Life Time

		public FresnelShaderFeature()
		{
		}
		public FresnelShaderFeature (BinaryReader reader)
		{
			Load (reader);
		}

		#endregion

		/// <summary>
		/// Power is written before factor, and Load reads them in that order.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write (FresnelPower);
			writer.Write (FresnelFactor);
		}
		
		public void Load(BinaryReader reader)
		{
			FresnelPower = reader.ReadSingle ();
			FresnelFactor = reader.ReadSingle ();
		}
	}
}
