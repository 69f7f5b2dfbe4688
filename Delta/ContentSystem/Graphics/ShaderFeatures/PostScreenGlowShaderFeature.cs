using System.Collections.Generic;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for a glow (blur) post screen effect.</para>
    /// </summary>
    public class PostScreenGlowShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Strength of the glow added to the screen.</summary>
        public float GlowIntensity = 1.0f;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.PostScreenBlurOrGlow; }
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
                        { "GlowIntensity", this.GlowIntensity }
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostScreenGlowShaderFeature"/> class.
        /// </summary>
        public PostScreenGlowShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostScreenGlowShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public PostScreenGlowShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            writer.Write(this.GlowIntensity);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.GlowIntensity = reader.ReadSingle();
        }
    }
}
