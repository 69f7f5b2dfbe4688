using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using Delta.Utilities.Datatypes;
using System.IO;
namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides an shader feature for basic texturing.</para>
    /// </summary>
    public class BasicShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> The base color map / diffuse map.</summary>
        public string DiffuseMap = "";

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.Basic; }
        }

        /// <summary> Gets the required/depended shader feature(s).</summary>
        public ShaderFeatureFlags RequiredShaderFeatures
        {
            // This feature lists itself as its own requirement.
            get { return ShaderFeatureFlags.Basic; }
        }

        /// <summary> Gets the parameters for this feature.</summary>
        public Dictionary<string, object> Parameters
        {
            get
            {
                // A new dictionary is built on every call; "DiffuseMap" must not be used by any
                // other feature in the same shader.
                return new Dictionary<string, object> { { "DiffuseMap", this.DiffuseMap }, };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicShaderFeature"/> class.
        /// </summary>
        public BasicShaderFeature()
        {
        }

      /// <summary>
        /// Initializes a new instance of the <see cref="BasicShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public BasicShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // Written with a length prefix by BinaryWriter, so an empty name still takes a byte
            // and must be read back by Load.
            writer.Write(this.DiffuseMap);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.DiffuseMap = reader.ReadString();
        }
    }
}
