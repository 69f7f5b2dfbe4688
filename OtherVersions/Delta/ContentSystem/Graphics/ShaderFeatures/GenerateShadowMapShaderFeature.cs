/*
 * Shader feature for rendering into a shadow map that needs NoTexturing rather than Basic and
 * carries no settings.
 */
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{

	public class GenerateShadowMapShaderFeature : IShaderFeature, ISaveBinary
	{
		#region Shader Feature Partner

		public ShaderFeatureFlags ShaderFeature
		{
			get
			{
				return ShaderFeatureFlags.GenerateShadowMap;
			}
		}

		public ShaderFeatureFlags RequiredShaderFeatures
		{
			get
			{
				return ShaderFeatureFlags.NoTexturing;
			}
		}

		/// <summary>
		/// A new empty dictionary is returned on every get.
		/// </summary>
		public Dictionary<string, object> Parameters
		{
			get
			{
				return new Dictionary<string, object>();
			}
		}
		#endregion

		#region Life Time

		public GenerateShadowMapShaderFeature()
		{
		}
		public GenerateShadowMapShaderFeature (BinaryReader reader)
		{
			Load (reader);
		}

		#endregion

		/// <summary>
		/// Writes no bytes, and Load reads none, so the serialized form is empty.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
		}
		
		public void Load(BinaryReader reader)
		{
		}
	}
}
