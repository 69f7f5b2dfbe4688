/*
 * Shader feature for alpha testing that needs the Basic feature and carries no settings of its
 * own.
 */
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{

	public class AlphaTestShaderFeature : IShaderFeature, ISaveBinary
	{
		#region Shader Feature Partner

		/// <summary>
		/// The flag that identifies this feature among the shader feature flags.
		/// </summary>
		public ShaderFeatureFlags ShaderFeature
		{
			get
			{
				return ShaderFeatureFlags.AlphaTest;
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
		/// A new empty dictionary is built on every get, so callers may change it without affecting
		/// the feature.
		/// </summary>
		public Dictionary<string, object> Parameters
		{
			get
			{
				Dictionary<string, object> values = new Dictionary<string, object>();
				return values;
			}
		}
		#endregion

		#region Life Time

		public AlphaTestShaderFeature()
		{
		}
		public AlphaTestShaderFeature (BinaryReader reader)
		{
			Load (reader);
		}

		#endregion

		/// <summary>
		/// Writes nothing, so this feature adds no bytes to a stream; Load must likewise read none
		/// for later data to stay aligned.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
		}
		
		public void Load(BinaryReader reader)
		{
		}
	}
}
