/*
 * Describes a post-screen fog-of-war shader feature that depends on the basic feature flag and
 * exposes no parameters. Each read of Parameters returns a new empty dictionary, so entries added
 * by callers are not kept.
 */
using System.Collections.Generic;
using System.IO;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// Fog Of War shader feature flag container.
    /// </summary>
    public class FogOfWarShaderFeature : IShaderFeature, ISaveBinary
    {
        /// <inheritdoc/>
        public ShaderFeatureFlags ShaderFeature { get { return ShaderFeatureFlags.PostScreenFogOfWar; } }

        /// <inheritdoc/>
        public ShaderFeatureFlags RequiredShaderFeatures { get { return ShaderFeatureFlags.Basic; } }

        /// <inheritdoc/>
        public Dictionary<string, object> Parameters { get { return new Dictionary<string, object>(); } }

        public FogOfWarShaderFeature() { }

        /// <summary>
        /// Builds the feature from a binary stream by passing the reader straight to Load.
        /// </summary>
        public FogOfWarShaderFeature(BinaryReader reader) { Load(reader); }

        /// <inheritdoc/>
        public void Save(BinaryWriter writer)
        {

        }

        /// <inheritdoc/>
        public void Load(BinaryReader reader)
        {

        }
    }
}
