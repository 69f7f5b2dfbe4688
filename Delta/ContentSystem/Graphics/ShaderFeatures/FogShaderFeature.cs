using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for using fog.</para>
    /// </summary>
    public class FogShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Color of the fog.</summary>
        public Color FogColor = new Color(0.6f, 0.3f, 0.3f);

        /// <summary> Fog start.</summary>
        public float FogStart = 10.0f;

        /// <summary> Fog end.</summary>
        public float FogEnd = 75.0f;

        /// <summary> Minimum fog value.</summary>
        public float MinimumFogValue = 0.15f;

        /// <summary> Maximum fog value.</summary>
        public float MaximumFogValue = 0.9f;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.Fog; }
        }

        /// <summary> Gets the required/depended shader feature(s).</summary>
        public ShaderFeatureFlags RequiredShaderFeatures
        {
            get { return ShaderFeatureFlags.Basic; }
        }

        /// <summary> Gets the parameters for this feature.</summary>
        public System.Collections.Generic.Dictionary<string, object> Parameters
        {
            get
            {
                // Five keys are returned; none may collide with another feature's parameter names.
                return new System.Collections.Generic.Dictionary<string, object>() 
                    {
                        { "FogColor", this.FogColor}, 
                        { "FogStart", this.FogStart},
                        { "FogEnd", this.FogEnd},
                        { "MinimumFogValue", this.MinimumFogValue},
                        { "MaximumFogValue", this.MaximumFogValue}
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FogShaderFeature"/> class.
        /// </summary>
        public FogShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FogShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public FogShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // The order is color, start, end, minimum, maximum; Load reads in the same order, and
            // any reorder shifts every later field in the file.
            this.FogColor.Save(writer);
            writer.Write(this.FogStart);
            writer.Write(this.FogEnd);

            writer.Write(this.MinimumFogValue);
            writer.Write(this.MaximumFogValue);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.FogColor.Load(reader);
            // Each value is a 4-byte float, so this feature's data takes the color bytes plus 16
            // bytes.
            this.FogStart = reader.ReadSingle();
            this.FogEnd = reader.ReadSingle();

            this.MinimumFogValue = reader.ReadSingle();
            this.MaximumFogValue = reader.ReadSingle();
        }
    }
}
