using System.Collections.Generic;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for compressed vertices.</para>
    /// </summary>
    public class VertexCompressionShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.VertexCompression; }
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
                // No parameters are contributed to the shader cache.
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VertexCompressionShaderFeature"/> class.
        /// </summary>
        public VertexCompressionShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VertexCompressionShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public VertexCompressionShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // This feature is only its flag; it writes no data.
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            // Nothing was written after the flag, so nothing is read.
        }
    }
}
