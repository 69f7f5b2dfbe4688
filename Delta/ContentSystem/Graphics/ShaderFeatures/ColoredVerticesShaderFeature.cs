using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature that support colored vertices.</para>
    /// </summary>
    public class ColoredVerticesShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.ColoredVertices; }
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
                // No parameters are contributed, so ShaderData's cache stays unchanged by this
                // feature.
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColoredVerticesShaderFeature"/> class.
        /// </summary>
        public ColoredVerticesShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColoredVerticesShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public ColoredVerticesShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
        }
    }
}
