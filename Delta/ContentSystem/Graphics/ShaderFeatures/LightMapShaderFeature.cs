using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for using lightmaps.</para>
    /// </summary>
    public class LightMapShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary>Lightmap to use for the texture, the TextureCoordinates are used as 
        /// lightmap uv-coordinates.</summary>
        public string LightMap = "";

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.LightMap; }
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
                // The "LightMap" key must be unique across the shader's features.
                return new Dictionary<string, object> { { "LightMap", this.LightMap }, };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LightMapShaderFeature"/> class.
        /// </summary>
        public LightMapShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LightMapShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public LightMapShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // A length-prefixed string, read back by Load as one string.
            writer.Write(this.LightMap);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.LightMap = reader.ReadString();
        }
    }
}
