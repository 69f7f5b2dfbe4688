using System.Collections.Generic;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for specular lighting.</para>
    /// </summary>
    public class SpecularShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Colour of the specular light.</summary>
        public Color SpecularColor = Color.White;

        /// <summary> Sharpness of the specular highlight.</summary>
        public float SpecularPower = 16.0f;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.Specular; }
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
                        { "SpecularColor", this.SpecularColor },
                        { "SpecularPower", this.SpecularPower }
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecularShaderFeature"/> class.
        /// </summary>
        public SpecularShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecularShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public SpecularShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            this.SpecularColor.Save(writer);
            writer.Write(this.SpecularPower);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.SpecularColor.Load(reader);
            this.SpecularPower = reader.ReadSingle();
        }
    }
}
