using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides and shader feature for using an ambient and an diffuse surface color.</para>
    /// </summary>
    public class AmbientDiffuseShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> Ambient color of the surface.</summary>
        public Color AmbientColor = MaterialData.DefaultAmbientColor;

        /// <summary> Diffuse color of the surface.</summary>
        public Color DiffuseColor = MaterialData.DefaultDiffuseColor;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.AmbientDiffuse; }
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
                // A new dictionary is built on every call, holding the current colors at that
                // moment.
                return new Dictionary<string, object>() 
                    {
                        { "AmbientColor", this.AmbientColor }, 
                        { "DiffuseColor", this.DiffuseColor } 
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmbientDiffuseShaderFeature"/> class.
        /// </summary>
        public AmbientDiffuseShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmbientDiffuseShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public AmbientDiffuseShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // Ambient is written before diffuse, and Load must read them in the same order.
            this.AmbientColor.Save(writer);
            this.DiffuseColor.Save(writer);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.AmbientColor.Load(reader);
            this.DiffuseColor.Load(reader);
        }
    }
}
