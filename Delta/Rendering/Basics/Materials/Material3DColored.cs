using Delta.ContentSystem.Graphics;
using ShaderFeatures = Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.Utilities.Datatypes;
using Delta.Rendering;
using Delta.Rendering.Enums;
using Delta.Rendering.Basics.Materials;
using Delta.Graphics;

namespace Delta.Rendering.Basics.Materials
{
    /// <summary>Simple 3D Material with position, rotation and size, can be rendered in 3D space with billboard or plane mode.</summary>
    public class Material3DColored : BaseMaterialColored
    {
        public Material3DColored(string setDiffuseMapName) : base(setDiffuseMapName, Shader.Create(ShaderFeatures.ShaderFeatureFlags.Texture1_ColorBlend)) { }

        /// <summary>
        /// A zero normal is passed when no plane orientation is given.
        /// </summary>
        public void Draw(Vector position3D, Size size, float rotation)
        { cachedMaterialLayer.Add(this, position3D, size, rotation, Vector.Zero); }

        public void Draw(Vector position3D, Size size, float rotation, Vector normal)
        { cachedMaterialLayer.Add(this, position3D, size, rotation, normal); }

        public void Draw(Vector position3D, Size size, float rotation, Color blendColorOverride)
        { BlendColor = blendColorOverride; cachedMaterialLayer.Add(this, position3D, size, rotation, Vector.Zero); }

        public void DrawPlane()
        {
            // A flat plane 20 units in size at the origin.
            DrawPlane(Vector.Zero, new Size(20), 0);
        }

        public void DrawPlane(Vector position3D, Size size, float rotation)
        {
            // This changes billboardMode permanently, so later Draw calls also render in plane
            // mode.
            billboardMode = BillboardMode.None | BillboardMode.Position | BillboardMode.Scale;
            cachedMaterialLayer.Add(this, position3D, size, rotation, Vector.Zero);
        }
    }
}
