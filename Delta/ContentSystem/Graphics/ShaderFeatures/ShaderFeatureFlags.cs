using System;

namespace Delta.ContentSystem.Graphics.ShaderFeatures
{
    /// <summary>
    /// <para>Summary      : The features a shader is built with, one bit each. Shader content
    /// files and the content list (ShaderFlags) store the combined value; 0 marks the fallback
    /// shader.</para>
    /// </summary>
    [Flags]
    public enum ShaderFeatureFlags
    {
        /// <summary> Basic texturing with a diffuse map.</summary>
        Basic = 1,

        /// <summary> Second spelling of Basic.</summary>
        Texture = Basic,

        /// <summary> Second spelling of Basic.</summary>
        Texture0 = Basic,

        NoTexturing = 1 << 1,
        ColoredVertices = 1 << 2,

        /// <summary> Second spelling of ColoredVertices.</summary>
        VertexColor = ColoredVertices,

        AlphaTest = 1 << 3,
        LightMap = 1 << 4,
        DetailMapping = 1 << 5,
        NormalMap = 1 << 6,
        ParallaxMap = 1 << 7,
        SpecularMap = 1 << 8,
        EmissiveMap = 1 << 9,
        Specular = 1 << 10,
        SpecularDiffuse = 1 << 11,
        AmbientDiffuse = 1 << 12,
        DynamicDirectionalLighting = 1 << 13,
        Fresnel = 1 << 14,
        Fog = 1 << 15,
        Water = 1 << 16,
        UseSkinning = 1 << 17,
        VertexCompression = 1 << 18,
        UI2D = 1 << 19,
        GenerateShadowMap = 1 << 20,
        UseShadowMap = 1 << 21,
        PostScreenBlurOrGlow = 1 << 22,
        PostScreenHDR = 1 << 23,
        PostScreenColorAdjust = 1 << 24,
        PostScreenDownsample = 1 << 25,
        PostScreenFogOfWar = 1 << 26,

        /// <summary> The texture's alpha masks what is drawn (fonts).</summary>
        AlphaMask = 1 << 27,

        /// <summary> The texture is a distance field (fonts drawn at any size).</summary>
        DistanceField = 1 << 28,

        /// <summary> Drawing fades out.</summary>
        Fading = 1 << 29,

        /// <summary> A second texture blended by the vertex colour.</summary>
        Texture1_ColorBlend = 1 << 30,
    }
}
