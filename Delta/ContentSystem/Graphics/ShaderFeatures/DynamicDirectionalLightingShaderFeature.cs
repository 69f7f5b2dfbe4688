using System.Collections.Generic;
using System.Linq;
using Delta.Utilities.Helpers;
using Delta.Utilities.Datatypes;
using System.IO;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : Provides and shader feature for using dynamic directional lightning.</para>
    /// </summary>
    public class DynamicDirectionalLightingShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <summary> The directional light direction.</summary>
        public Vector DirectionalLightDirection;

        /// <summary> Gets the type of the shader feature.</summary>
        public ShaderFeatureFlags ShaderFeature
        {
            get { return ShaderFeatureFlags.DynamicDirectionalLighting; }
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
                // The current direction value is placed into a new dictionary on every call.
                return new Dictionary<string, object>()
                    {
                        { "DirectionalLightDirection", this.DirectionalLightDirection }
                    };
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicDirectionalLightingShaderFeature"/> class.
        /// </summary>
        public DynamicDirectionalLightingShaderFeature()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicDirectionalLightingShaderFeature"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public DynamicDirectionalLightingShaderFeature(BinaryReader reader)
        {
            this.Load(reader);
        }

        /// <summary>
        /// Saves this feature to the specified BinaryWriter.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void Save(BinaryWriter writer)
        {
            // Save and Load delegate to Vector, so the byte layout is whatever Vector defines and
            // both sides must stay in step.
            this.DirectionalLightDirection.Save(writer);
        }

        /// <summary>
        /// Loads this feature from the specified BinaryReader.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void Load(BinaryReader reader)
        {
            this.DirectionalLightDirection.Load(reader);
        }
    }
}
