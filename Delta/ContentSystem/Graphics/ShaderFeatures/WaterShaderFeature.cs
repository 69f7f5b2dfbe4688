using System.Collections.Generic;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for water surfaces.</para>
    /// </summary>
    public class WaterShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Colour of the water.</summary>
        public Color WaterColor = new Color(0.1f, 0.3f, 0.5f);

        /// <summary> Speed the waves move at.</summary>
        public float WaveSpeed = 1.0f;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.Water; }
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
                        { "WaterColor", this.WaterColor },
                        { "WaveSpeed", this.WaveSpeed }
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterShaderFeature"/> class.
        /// </summary>
        public WaterShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public WaterShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            this.WaterColor.Save(writer);
            writer.Write(this.WaveSpeed);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.WaterColor.Load(reader);
            this.WaveSpeed = reader.ReadSingle();
        }
    }
}
