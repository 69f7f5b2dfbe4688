/*
 * Shader feature for an emissive map that needs the Basic feature and holds one string, the
 * emissive map name, which is both its only parameter and its complete serialized form.
 */
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{

	public class EmissiveMapShaderFeature : IShaderFeature, ISaveBinary
	{
		#region Shader Feature Partner

		public ShaderFeatureFlags ShaderFeature
		{
			get
			{
				return ShaderFeatureFlags.EmissiveMap;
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
		/// Empty by default and overwritten by Load.
		/// </summary>
		public string EmissiveMap = "";

		public Dictionary<string, object> Parameters
		{
			get
			{
				Dictionary<string, object> values = new Dictionary<string, object>();
				// Each get returns a new dictionary holding the current name under the key
				// "EmissiveMap".
				values.Add ("EmissiveMap", EmissiveMap);
				return values;
			}
		}
		#endregion

		#region Life Time

		public EmissiveMapShaderFeature()
		{
		}
		public EmissiveMapShaderFeature (BinaryReader reader)
		{
			Load (reader);
		}

		#endregion

		/// <summary>
		/// Writes one length-prefixed string, which Load reads back with ReadString.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write (EmissiveMap);
		}
		
		public void Load(BinaryReader reader)
		{
			EmissiveMap = reader.ReadString ();
		}
	}
}
