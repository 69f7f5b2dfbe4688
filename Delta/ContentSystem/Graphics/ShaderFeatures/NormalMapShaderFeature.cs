using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for using normal mapping.</para>
    /// </summary>
    public class NormalMapShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> The normal map.</summary>
        public string NormalMap = "";

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.NormalMap; }
        }

        /// <summary> Gets the required/depended shader feature(s).</summary>
        public ShaderFeatureFlags RequiredShaderFeatures
        {
            // Requires DynamicDirectionalLighting instead of Basic.
            get { return ShaderFeatureFlags.DynamicDirectionalLighting; }
        }

        /// <summary> Gets the parameters for this feature.</summary>
        public Dictionary<string, object> Parameters
        {
            get
            {
                return new Dictionary<string, object> { { "NormalMap", this.NormalMap }, };
            }
        }

         /// <summary>
        /// Initializes a new instance of the <see cref="NormalMapShaderFeature"/> class.
        /// </summary>
        public NormalMapShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NormalMapShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public NormalMapShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // One length-prefixed string; Load must read exactly this.
            writer.Write(this.NormalMap);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.NormalMap = reader.ReadString();
        }
    }
}
