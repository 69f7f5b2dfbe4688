using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for using parallax mapping.</para>
    /// </summary>
    public class ParallaxMapShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> The parallax amont. </summary>
        public float ParallaxAmount = 27.0f;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.ParallaxMap; }
        }

        /// <summary> Gets the required/depended shader feature(s).</summary>
        public ShaderFeatureFlags RequiredShaderFeatures
        {
            // Requires NormalMap instead of Basic.
            get { return ShaderFeatureFlags.NormalMap; }
        }

        /// <summary> Gets the parameters for this feature.</summary>
        public Dictionary<string, object> Parameters
        {
            get
            {
                return new Dictionary<string, object> 
                    { 
                        { "ParallaxAmount", this.ParallaxAmount }, 
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParallaxMapShaderFeature"/> class.
        /// </summary>
        public ParallaxMapShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParallaxMapShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public ParallaxMapShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // One 4-byte float; Load reads it back with ReadSingle.
            writer.Write(this.ParallaxAmount);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.ParallaxAmount = reader.ReadSingle();
        }
    }
}
