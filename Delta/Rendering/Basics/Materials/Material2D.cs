/*
 * Draws a single-texture material as a 2D screen quad. Each constructor pairs its image with a
 * shader created with only the Texture0 feature, unless a shader name is given. Draw sends the
 * quad either to the shared dynamic manager or, after an off-screen check, to this material's
 * cached layer, depending on DrawLayer.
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
    public class Material2D : BaseMaterial
    {
        #region Static
        private static Material2D defaultMaterial2D;
        /// <summary>
        /// Created on first access and then shared by every caller.
        /// </summary>
        public static Material2D Default
        {
            get
            {
                if (defaultMaterial2D == null)
                    defaultMaterial2D = new Material2D("");
                return defaultMaterial2D;
            }
        }
        #endregion

        public Material2D(string setDiffuseMapName)
            : base(
                setDiffuseMapName,
                Shader.Create(ShaderFeatures.ShaderFeatureFlags.Texture0)
            )
        { }

        public Material2D(Image setImage)
            : base(
                setImage,
                Shader.Create(ShaderFeatures.ShaderFeatureFlags.Texture0)
            )
        { }
        public Material2D(MaterialData data) : base(data) { }
        
        /// <summary>
        /// Takes the shader by name instead of by feature flags.
        /// </summary>
        public Material2D(Image setImage, string setShader) : base(setImage, Shader.Create(setShader)) { }

        public void Draw(Rectangle drawArea)
        {
            if (DrawLayer == RenderLayer.GUIRoundedDynamic)
            {
                // The dynamic path skips the off-screen check and clips to Rectangle.One.
                MaterialManager.dynamicManager.Add(this, drawArea, Rectangle.One);
                return;
            }

            // Culls quads that are wholly outside 0..1 on either axis. For example, Left -0.3 with
            // Width 0.2 gives a right edge at -0.1, and since -0.3 < -0.2 the quad is skipped.
            if (drawArea.Left >= 1f || drawArea.Top >= 1f || drawArea.Left < -drawArea.Width || drawArea.Top < -drawArea.Height)
                return;

            cachedMaterialLayer.Add(this, drawArea);
        }

        public void Draw(Rectangle drawArea, Rectangle clipArea)
        {
            // Only this path passes the caller's clip area through.
            if (DrawLayer == RenderLayer.GUIRoundedDynamic)
            {
                MaterialManager.dynamicManager.Add(this, drawArea, clipArea);
                return;
            }

            throw new NotImplementedException();
        }
    }
}
