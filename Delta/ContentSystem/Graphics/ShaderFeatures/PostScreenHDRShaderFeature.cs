using System.Collections.Generic;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for a high dynamic range post screen effect.</para>
    /// </summary>
    public class PostScreenHDRShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Exposure the bright scene is scaled by before it is mapped to the screen.</summary>
        public float Exposure = 1.0f;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.PostScreenHDR; }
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
                        { "Exposure", this.Exposure }
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostScreenHDRShaderFeature"/> class.
        /// </summary>
        public PostScreenHDRShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostScreenHDRShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public PostScreenHDRShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            writer.Write(this.Exposure);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.Exposure = reader.ReadSingle();
        }
    }
}
