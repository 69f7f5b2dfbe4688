/*
 * Thin subclass of BaseMaterial that only forwards its constructor arguments to the base; Font
 * builds one per glyph bitmap through the Image-and-Shader constructor.
 */
using Delta.ContentSystem.Graphics;
using Delta.Utilities.Datatypes;
using Delta.Rendering;
using Delta.Rendering.Enums;
using Delta.Rendering.Basics.Materials;
using Delta.Graphics;

namespace Delta.Rendering.Basics.Materials
{
    public class Material : BaseMaterial
    {
        /// <summary>
        /// Internal, so only this assembly can build a Material from a diffuse map name.
        /// </summary>
        internal Material(string setDiffuseMapName, Shader setShader) : base(setDiffuseMapName, setShader) { }
        public Material(Image setDiffuseMap, Shader setShader)
            : base(setDiffuseMap, setShader)
        { }
        public Material(MaterialData setData)
            : base(setData)
        { }
    }
}
