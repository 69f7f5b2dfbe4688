/*
 * Draws a vertex-colored textured quad in 2D, optionally rotated. Draw routes to the dynamic
 * manager for the GUIRoundedDynamic layer, or culls off-screen areas before adding to the cached
 * layer.
 */
using System;
using Delta.ContentSystem.Graphics;
using ShaderFeatures = Delta.ContentSystem.Graphics.ShaderFeatures;
using Delta.Utilities.Datatypes;
using Delta.Rendering;
using Delta.Rendering.Enums;
using Delta.Rendering.Basics.Materials;
using Delta.Graphics;

namespace Delta.Rendering.Basics.Materials
{
    public class Material2DColored : BaseMaterialColored
    {


        public Material2DColored(string setDiffuseMapName) : base(setDiffuseMapName, Shader.Create(ShaderFeatures.ShaderFeatureFlags.Texture0 | ShaderFeatures.ShaderFeatureFlags.VertexColor)) { }

        /// <summary>
        /// Uses a fixed named texture and stores the given color in BlendColor.
        /// </summary>
        public Material2DColored(Color setColor) : base("White4x4", Shader.Create(ShaderFeatures.ShaderFeatureFlags.Texture0 | ShaderFeatures.ShaderFeatureFlags.VertexColor)) { BlendColor = setColor; }

        public void Draw(Rectangle drawArea, float rotation = 0)
        {
            if (DrawLayer == RenderLayer.GUIRoundedDynamic)
            {
                // The dynamic path clips to Rectangle.One and keeps the rotation.
                MaterialManager.dynamicManager.Add(this, drawArea, Rectangle.One, rotation);
                return;
            }

            // Culls quads whose unrotated area lies fully outside 0..1, so a rotated quad can be
            // dropped by its unrotated bounds.
            if (drawArea.Left >= 1f || drawArea.Top >= 1f || drawArea.Left < -drawArea.Width || drawArea.Top < -drawArea.Height)
                return;

            cachedMaterialLayer.Add(this, drawArea, rotation);
        }

        public void Draw(Rectangle drawArea, Rectangle clipArea, float rotation = 0)
        {
            if (DrawLayer == RenderLayer.GUIRoundedDynamic)
            {
                // The caller's clip area is used here.
                MaterialManager.dynamicManager.Add(this, drawArea, clipArea, rotation);
                return;
            }

            throw new NotImplementedException();
        }
    }
}
