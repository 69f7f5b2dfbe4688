using System.Collections.Generic;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for specular lighting taken from the diffuse map.</para>
    /// </summary>
    public class SpecularDiffuseShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> How strongly the diffuse map's colour shines as specular light.</summary>
        public float SpecularIntensity = 1.0f;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.SpecularDiffuse; }
        }

        /// <summary> Gets the required/depended shader feature(s).</summary>
        public ShaderFeatureFlags RequiredShaderFeatures
        {
            get { return ShaderFeatureFlags.Basic; }
        }

        /// <summary> Gets the parameters for this feature.</summary>
        public Dictionary<string, object> Parameters
        {
            get
            {
                return new Dictionary<string, object>
                    {
                        { "SpecularIntensity", this.SpecularIntensity }
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecularDiffuseShaderFeature"/> class.
        /// </summary>
        public SpecularDiffuseShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecularDiffuseShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public SpecularDiffuseShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            writer.Write(this.SpecularIntensity);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.SpecularIntensity = reader.ReadSingle();
        }
    }
}
