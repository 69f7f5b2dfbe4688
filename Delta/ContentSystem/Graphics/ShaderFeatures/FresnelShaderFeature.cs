using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for using fresnel.</para>
    /// </summary>
    public class FresnelShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> The fresnel power.</summary>
        public float FresnelPower = 10.0f;

        /// <summary> The fresnel fresnel factor.</summary>
        public float FresnelFactor = 2.0f;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.Fresnel; }
        }

        /// <summary> Gets the required/depended shader feature(s).</summary>
        public ShaderFeatureFlags RequiredShaderFeatures
        {
            // This is the only feature shown that requires Specular rather than Basic.
            get { return ShaderFeatureFlags.Specular; }
        }

        /// <summary> Gets the parameters for this feature.</summary>
        public Dictionary<string, object> Parameters
        {
            get
            {
                return new Dictionary<string, object> 
                    { 
                        { "FresnelPower", this.FresnelPower }, 
                        { "FresnelFactor", this.FresnelFactor }
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FresnelShaderFeature"/> class.
        /// </summary>
        public FresnelShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FresnelShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public FresnelShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // Power is written before factor, 8 bytes in total; Load reads them in the same order.
            writer.Write(this.FresnelPower);
            writer.Write(this.FresnelFactor);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.FresnelPower = reader.ReadSingle();
            this.FresnelFactor = reader.ReadSingle();
        }
    }
}
