using System.Collections.Generic;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for alpha testing.</para>
    /// </summary>
    public class AlphaTestShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            // Used as this feature's key in ShaderData.Add and as the type tag written before its
            // data.
            get { return ShaderFeatureFlags.AlphaTest; }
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
                // This feature adds no shader parameters, so ShaderData's cache receives nothing
                // from it.
                return new Dictionary<string, object>();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlphaTestShaderFeature"/> class.
        /// </summary>
        public AlphaTestShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlphaTestShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public AlphaTestShaderFeature(BinaryReader reader) 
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
