/*
 * Shader feature for detail mapping that needs the Basic feature and carries one string, the
 * detail map name, which it exposes as a parameter and writes as its whole binary form.
 */
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{

	public class DetailMappingShaderFeature : IShaderFeature, ISaveBinary
	{
		#region Shader Feature Partner

		public ShaderFeatureFlags ShaderFeature
		{
			get
			{
				return ShaderFeatureFlags.DetailMapping;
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
		/// Empty by default; Load replaces it with the stored string.
		/// </summary>
		public string DetailMap = "";

		public Dictionary<string, object> Parameters
		{
			get
			{
				Dictionary<string, object> values = new Dictionary<string, object>();
				// The key "DetailMap" matches the field name, and a new dictionary is built on
				// every get.
				values.Add ("DetailMap", DetailMap);
				return values;
			}
		}
		#endregion

		#region Life Time

		public DetailMappingShaderFeature()
		{
		}
		public DetailMappingShaderFeature (BinaryReader reader)
		{
			Load (reader);
		}

		#endregion

		/// <summary>
		/// Save and Load must stay symmetric: one length-prefixed string each way.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write (DetailMap);
		}
		
		public void Load(BinaryReader reader)
		{
			DetailMap = reader.ReadString ();
		}
	}
}
