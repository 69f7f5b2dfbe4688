using System.Collections.Generic;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for a specular map.</para>
    /// </summary>
    public class SpecularMapShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> The specular map.</summary>
        public string SpecularMap = "";

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.SpecularMap; }
        }

        /// <summary> Gets the required/depended shader feature(s).</summary>
        public ShaderFeatureFlags RequiredShaderFeatures
        {
            get { return ShaderFeatureFlags.Specular; }
        }

        /// <summary> Gets the parameters for this feature.</summary>
        public Dictionary<string, object> Parameters
        {
            get
            {
                return new Dictionary<string, object>
                    {
                        { "SpecularMap", this.SpecularMap }
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecularMapShaderFeature"/> class.
        /// </summary>
        public SpecularMapShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecularMapShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public SpecularMapShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            writer.Write(this.SpecularMap);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.SpecularMap = reader.ReadString();
        }
    }
}
