using System.Collections.Generic;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : One feature of a shader: its flag, the features it needs, the values
    /// it hands to the shader, and its data in the shader content file (Save and Load).</para>
    /// </summary>
    public interface IShaderFeature : ISaveBinary
    {
        /// <summary> Gets the type of the shader feature.</summary>
        ShaderFeatureFlags ShaderFeature { get; }

        /// <summary> Gets the required/depended shader feature(s).</summary>
        ShaderFeatureFlags RequiredShaderFeatures { get; }

        /// <summary> Gets the parameters for this feature, by the name the shader uses.</summary>
        Dictionary<string, object> Parameters { get; }
    }
}
