using System;
using System.Collections.Generic;
using System.IO;
using Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.ContentSystem.Graphics.Vertices;
using Delta.Utilities.Helpers;

namespace Delta.ContentSystem.Graphics
{
    /// <summary>
    /// Shader content container.
    /// </summary>
    public class ShaderData : BinaryContent
    {
        /// <summary>
        /// Version number id for save and load operations.
        /// </summary>
        private const int VersionNumber = 2;

        /// <summary>
        /// Byte code of vertex shader for this content.
        /// </summary>
        public byte[] VertexByteCode;

        /// <summary>
        /// Byte code of pixel shader for this content.
        /// </summary>
        public byte[] PixelByteCode;

        /// <summary>
        /// Size of data buffer which can be stored in the shader.
        /// </summary>
        public int DataStreamSize;

        /// <summary>
        /// Shader definition which describes the shader to use.
        /// </summary>
        public ShaderFeatureFlags Flags;

        /// <summary>
        /// Vertex format this shader is build for.
        /// </summary>
        public VertexFormat VertexFormat;

        /// <summary>
        /// Is this shader precompiled or should it be compiled on target platform.
        /// </summary>
        public bool IsPrecompiledShader
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true if shader use textures.
        /// </summary>
        public bool UsesTexturing
        {
            get
            {
                return ((Flags | ShaderFeatureFlags.NoTexturing) != Flags);
            }
        }

        /// <summary>
        /// Returns true if shader use colored vertices.
        /// </summary>
        public bool UsesVertexColoring
        {
            get
            {
                return (Flags | ShaderFeatureFlags.ColoredVertices) == Flags;
            }
        }

        /// <summary>
        /// Returns true if shader use skinning.
        /// </summary>
        public bool UseSkinning
        {
            get
            {
                return (Flags | ShaderFeatureFlags.UseSkinning) == Flags;
            }
        }

        /// <summary>
        /// Returns true if shader use alpha testing.
        /// </summary>
        public bool UseAlphaTest
        {
            get
            {
                return (Flags | ShaderFeatureFlags.AlphaTest) == Flags;
            }
        }

        /// <summary>
        /// Returns true if shader use lightmaps.
        /// </summary>
        public bool UseLightMap
        {
            get
            {
                return (Flags | ShaderFeatureFlags.LightMap) == Flags;
            }
        }

        /// <summary>
        /// Holds all present shader features for this content.
        /// </summary>
        private List<IShaderFeature> features = new List<IShaderFeature>();

        /// <summary>
        /// Source shader code as string.
        /// </summary>
        public string ShaderCode = "";

        /// <summary>
        /// Shader variables by name.
        /// </summary>
        public Dictionary<string, ShaderVariable> ShaderVariables = new Dictionary<string, ShaderVariable>();

        /// <summary>
        /// Parameters will be stored in this dictionary.
        /// </summary>
        private Dictionary<string, object> cachedParameters = new Dictionary<string, object>();

        /// <summary>
        /// Default name of shader.
        /// </summary>
        public string ShaderName = "";

        /// <summary>
        /// Constructor.
        /// </summary>
        private ShaderData() : base("", ContentType.Shader, true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="contentName">Name of content.</param>
        public ShaderData(string contentName) : base(contentName, ContentType.Shader, true)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="shaderFlags">Shader flags type.</param>
        public ShaderData(ShaderFeatureFlags shaderFlags) : base("", ContentType.Shader, true)
        {
            bool foundShader = false;
            ContentData fallbackShader = null;

            // First try to find exact match.
            List<ContentData> allShaderContent = ContentManager.GetAllContentDatasForAType(ContentType.Shader);
            foreach (var shaderContent in allShaderContent)
            {
                if (shaderContent.ShaderFlags == (int)shaderFlags)
                {
                    data = shaderContent;
                    foundShader = true;
                    break;
                }

                // We found an fallback, in case we could not find exact match save it until.
                if (shaderContent.ShaderFlags == 0)
                {
                    fallbackShader = shaderContent;
                }
            }

            // Found no shader to use, try to get and fallback one before NotSupportedException is thrown.
            if (!foundShader)
            {
                // With neither an exact match nor a flags-0 shader, construction fails instead of
                // producing an empty shader.
                if (fallbackShader != null)
                {
                    Log.Warning("Unable to find shader with flags '" + shaderFlags + "'. Using fallback shader with '" + (ShaderFeatureFlags)fallbackShader.ShaderFlags + "' shader flag instead.");
                    data = fallbackShader;
                }
                else
                {
                    throw new NotSupportedException("Unable to load shader or fallback, no valid shader content was found to use!");
                }
            }

            // The chosen content is loaded here, so Flags and the other fields come from the file
            // rather than from shaderFlags.
            Load();
        }

        /// <summary>
        /// Constructor for editor shader creation..
        /// </summary>
        /// <param name="shaderFlags">Shader flags type.</param>
        /// <param name="onlyForGeneration">Only for generation or for use at runtime.</param>
        public ShaderData(ShaderFeatureFlags shaderFlags, bool onlyForGeneration) : base("", ContentType.Shader, false)
        {
            // Only the flags are set; nothing is searched or loaded, so features and code must be
            // added before saving.
            Flags = shaderFlags;
        }

        /// <summary>
        /// Adds the specified shader feature to this shader container.
        /// </summary>
        /// <param name="newShaderFeature">New shader feature to add.</param>
        public void Add(IShaderFeature newShaderFeature)
        {
            // Cycle trough ShaderFeatures and check if a feature is already present
            // in this case dont add it.
            foreach (IShaderFeature feature in this.features)
            {
                // Features are unique by their flag value, not by instance, so a second feature of
                // the same kind is rejected.
                if (feature.ShaderFeature == newShaderFeature.ShaderFeature)
                {
                    Log.Warning("The shader feature you like to add already exist.");
                    return;
                }
            }

            this.features.Add(newShaderFeature);

            // Set flags for new feature.
            this.Flags |= newShaderFeature.ShaderFeature;
        }

        /// <summary>
        /// Removes the specified feature from the shader.
        /// </summary>
        /// <param name="featureToRemove">Feature to remove.</param>
        /// <returns>True if successfull, else false.</returns>
        public bool Remove(IShaderFeature featureToRemove)
        {
            // Return if the shader feature wasnt present in shader.
            if (!this.features.Contains(featureToRemove))
            {
                Log.Warning("The shader feature you like to remove does not exist.");
                return false;
            }

            // XOR clears the bit only because the Contains check above guarantees the feature was
            // added and its bit is set; calling this without that check would set the bit instead.
            this.Flags ^= featureToRemove.ShaderFeature;

            return this.features.Remove(featureToRemove);
        }

        /// <summary>
        /// Save current shader to content file.
        /// </summary>
        /// <param name="writer">BinaryStreamWriter.</param>
        public void Save(BinaryWriter writer)
        {
            // The field order below must mirror Load exactly, because the format carries no field
            // names or lengths except where written explicitly.
            writer.Write(VersionNumber);
            writer.Write((int)this.Flags);

            // This flag decides which branch Load reads next, so it must come before either the
            // byte code or the source string.
            writer.Write(this.IsPrecompiledShader);

            if (this.IsPrecompiledShader)
            {
                // Lengths are written explicitly so Load can call ReadBytes with them; both arrays
                // must be non-null here.
                writer.Write(this.VertexByteCode.Length);
                writer.Write(this.VertexByteCode);

                writer.Write(this.PixelByteCode.Length);
                writer.Write(this.PixelByteCode);
                
                writer.Write(this.DataStreamSize);

                // The count lets Load rebuild the dictionary; each entry is written as name,
                // offset, type, and Load reads them back in that order.
                writer.Write(ShaderVariables.Count);
                foreach (var variable in ShaderVariables.Values)
                {
                    writer.Write(variable.Name);
                    writer.Write(variable.StartOffset);
                    writer.Write(variable.Type);
                }
            }
            else
            {
                writer.Write(this.ShaderCode);
            }

            // VertexFormat must be set before saving, because it is written unconditionally after
            // the code section.
            this.VertexFormat.Save(writer);
            
            writer.Write(this.features.Count);

            foreach (IShaderFeature shaderFeature in this.features)
            {
                // Each feature is prefixed with its flag so LoadShaderFeature knows which class
                // should read the bytes that follow.
                writer.Write((int)shaderFeature.ShaderFeature);
                shaderFeature.Save(writer);
            }
        }

        /// <summary>
        /// Load content file from stream.
        /// </summary>
        /// <param name="stream">Stream to read from.</param>
        public override void Load(Stream stream)
        {
            try
            {
                // The stream is rewound so the version header is always read from the start, even
                // if the stream was already read from.
                if (stream.Position > 0)
                {
                    stream.Position = 0;
                }

                var reader = new BinaryReader(stream);

                int version = reader.ReadInt32();

                this.Flags = (ShaderFeatureFlags)reader.ReadInt32();

                // Version 2 added the precompiled flag and byte code; older files hold only a
                // source string at this point.
                if (version >= 2)
                {
                    this.IsPrecompiledShader = reader.ReadBoolean();

                    if (this.IsPrecompiledShader)
                    {
                        int byteCodeLength = reader.ReadInt32();
                        this.VertexByteCode = reader.ReadBytes(byteCodeLength);

                        byteCodeLength = reader.ReadInt32();
                        this.PixelByteCode = reader.ReadBytes(byteCodeLength);

                        this.DataStreamSize = reader.ReadInt32();

                        var variableCount = reader.ReadInt32();
                        // Cleared first, so loading the same instance again does not find its
                        // variables already there.
                        ShaderVariables.Clear();
                        for (var i = 0; i < variableCount; i++)
                        {
                            var variable = new ShaderVariable();
                            variable.Name = reader.ReadString();
                            variable.StartOffset = reader.ReadInt32();
                            variable.Type = reader.ReadInt32();

                            // A duplicate variable name throws here, which the catch below turns
                            // into the Basic fallback state.
                            ShaderVariables.Add(variable.Name, variable);
                        }
                    }
                    else 
                    {
                        this.ShaderCode = reader.ReadString();
                    }
                }
                else 
                {
                    this.IsPrecompiledShader = false;
                    this.ShaderCode = reader.ReadString();
                }

                // Read after the code section in every version, matching the Save order.
                this.VertexFormat = new VertexFormat(reader);

                int featureCount = reader.ReadInt32();
                // Cleared first, so loading the same instance twice does not duplicate its
                // features.
                this.features.Clear();
                for (int i = 0; i < featureCount; i++)
                {
                    this.features.Add(this.LoadShaderFeature(reader));
                }

                // An empty shader only logs a warning and does not throw; the content server flag
                // suppresses even that.
                if (IsPrecompiledShader)
                {
                    if ((this.VertexByteCode == null || this.VertexByteCode.Length == 0 || this.PixelByteCode == null || this.PixelByteCode.Length == 0) && !ContentManager.IgnoreNoContentForContentServer)
                    {
                        Log.Warning("ShaderCode was not in the content file, make sure you use a generated content file for your platform!");
                    }
                }
                else if (string.IsNullOrEmpty(ShaderCode) && !ContentManager.IgnoreNoContentForContentServer)
                {
                    Log.Warning("ShaderCode was not in the content file, make sure you use a generated content file for your platform!");
                }


                // Rebuilt after features load, so the cached parameters always reflect the loaded
                // feature list.
                this.UpdateCachedParameters();
            }
            catch (Exception e)
            {
                Log.Warning("Failed to load shader " + this.Name + ", check if the content file works: " + e);

                // On any read failure the shader falls back to Basic with 2D textured vertices,
                // while the other fields keep whatever was read before the error.
                this.Flags = ShaderFeatureFlags.Basic;
                this.VertexFormat = VertexFormat.Position2DTextured;
            }
        }
        
        /// <summary>
        /// Loads an shader feature.
        /// </summary>
        /// <param name="reader">Reader.</param>
        /// <returns>The shader feature.</returns>
        /// <exception cref="NotSupportedException">Unsupported shader feature.</exception>
        private IShaderFeature LoadShaderFeature(BinaryReader reader)
        {
            // The flag read here is the one Save wrote before each feature's own data.
            ShaderFeatureFlags shaderFeature = (ShaderFeatureFlags)reader.ReadInt32();
            switch (shaderFeature)
            {
                case ShaderFeatureFlags.AlphaTest:
                    return new AlphaTestShaderFeature(reader);
                case ShaderFeatureFlags.AmbientDiffuse:
                    return new AmbientDiffuseShaderFeature(reader);
                case ShaderFeatureFlags.Basic:
                    return new BasicShaderFeature(reader);
                case ShaderFeatureFlags.ColoredVertices:
                    return new ColoredVerticesShaderFeature(reader);
                case ShaderFeatureFlags.DetailMapping:
                    return new DetailMappingShaderFeature(reader);
                case ShaderFeatureFlags.DynamicDirectionalLighting:
                    return new DynamicDirectionalLightingShaderFeature(reader);
                case ShaderFeatureFlags.Fresnel:
                    return new FresnelShaderFeature(reader);
                case ShaderFeatureFlags.Fog:
                    return new FogShaderFeature(reader);
                case ShaderFeatureFlags.LightMap:
                    return new LightMapShaderFeature(reader);
                case ShaderFeatureFlags.NormalMap:
                    return new NormalMapShaderFeature(reader);
                case ShaderFeatureFlags.EmissiveMap:
                    return new EmissiveMapShaderFeature(reader);
                case ShaderFeatureFlags.ParallaxMap:
                    return new ParallaxMapShaderFeature(reader);
                case ShaderFeatureFlags.NoTexturing:
                    return new NoTexturingShaderFeature(reader);
                case ShaderFeatureFlags.PostScreenHDR:
                    return new PostScreenHDRShaderFeature(reader);
                case ShaderFeatureFlags.SpecularDiffuse:
                    return new SpecularDiffuseShaderFeature(reader);
                case ShaderFeatureFlags.SpecularMap:
                    return new SpecularMapShaderFeature(reader);
                case ShaderFeatureFlags.Specular:
                    return new SpecularShaderFeature(reader);
                case ShaderFeatureFlags.UI2D:
                    return new UI2DShaderFeature(reader);
                case ShaderFeatureFlags.VertexCompression:
                    return new VertexCompressionShaderFeature(reader);
                case ShaderFeatureFlags.Water:
                    return new WaterShaderFeature(reader);
                case ShaderFeatureFlags.UseSkinning:
                    return new UseSkinningShaderFeature(reader);
                case ShaderFeatureFlags.GenerateShadowMap:
                    return new GenerateShadowMapShaderFeature(reader);
                case ShaderFeatureFlags.UseShadowMap:
                    return new UseShadowMapShaderFeature(reader);
                case ShaderFeatureFlags.PostScreenColorAdjust:
                    return new PostScreenColorAdjustFeature(reader);
                case ShaderFeatureFlags.PostScreenBlurOrGlow:
                    return new PostScreenGlowShaderFeature(reader);
                case ShaderFeatureFlags.PostScreenDownsample:
                    return new PostScreenDownsample(reader);
                case ShaderFeatureFlags.PostScreenFogOfWar:
                    return new FogOfWarShaderFeature(reader);
                default:
                    // An unknown flag throws, and because the feature's data length is not stored,
                    // the rest of the stream cannot be skipped; Load catches this.
                    throw new NotSupportedException("Unsupported ShaderFeatureFlag found: " + shaderFeature + ", we got no class for this yet!");
            }
        }

        /// <summary>
        /// Gets all shader features.
        /// </summary>
        /// <returns>All shader features.</returns>
        public List<IShaderFeature> GetShaderFeatures()
        {
            // The live list is returned, so callers that change it bypass Add's duplicate check
            // and the Flags update.
            return this.features;
        }

        /// <summary>
        /// Updates the cached parameters.
        /// </summary>
        private void UpdateCachedParameters()
        {
            try
            {
                // Cleared before rebuilding, so parameters of removed features do not remain.
                this.cachedParameters.Clear();
                foreach (IShaderFeature feature in this.features)
                {
                    foreach (string key in feature.Parameters.Keys)
                    {
                        // Parameter names must be unique across all features; a duplicate key
                        // throws, and the cache keeps only the entries added before it.
                        this.cachedParameters.Add(key, feature.Parameters[key]);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning("Broken shader features, probably multiple entries with the same feature. " + StringHelper.WriteArrayData(features) + ", Exception:  " + e);
            }
        }

        /// <summary>
        /// <para>Summary      : Stores one shader variable.</para>
        /// </summary>
        public class ShaderVariable
        {
            /// <summary>
            /// Name of variable.
            /// </summary>
            public string Name;

            /// <summary>
            /// Type of variable.
            /// </summary>
            public int Type;

            /// <summary>
            /// Start offset.
            /// </summary>
            public int StartOffset;
        }
    }
}
