using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for using emissive mapping.</para>
    /// </summary>
    public class EmissiveMapShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> The emissive map.</summary>
        public string EmissiveMap = "";

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.EmissiveMap; }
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
                // The "EmissiveMap" key must be unique across the shader's features.
                return new Dictionary<string, object> { { "EmissiveMap", this.EmissiveMap }, };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmissiveMapShaderFeature"/> class.
        /// </summary>
        public EmissiveMapShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmissiveMapShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public EmissiveMapShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // A single length-prefixed string, read back by Load.
            writer.Write(this.EmissiveMap);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.EmissiveMap = reader.ReadString();
        }
    }
}
