using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides and shader feature for using detail mapping.</para>
    /// </summary>
    public class DetailMappingShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> The detail map.</summary>
        public string DetailMap = "";

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.DetailMapping; }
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
                // The "DetailMap" key must be unique across all features of a shader, or the
                // parameter cache rebuild fails.
                return new Dictionary<string, object> { { "DetailMap", this.DetailMap }, };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DetailMappingShaderFeature"/> class.
        /// </summary>
        public DetailMappingShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DetailMappingShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public DetailMappingShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // A length-prefixed string; Load reads exactly one string back.
            writer.Write(this.DetailMap);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.DetailMap = reader.ReadString();
        }
    }
}
