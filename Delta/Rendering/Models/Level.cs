/*
 * Builds one drawable Mesh per optimized mesh in the LevelData, then draws them all, optionally
 * skipping meshes that fall outside the current camera's view. Each mesh's material is switched to
 * a light-map shadow shader for the scene pass. A second material that keeps the mesh's own shader
 * is registered for the shadow pass. Draw can cull with IsInsideViewFrustum, a box-against-frustum
 * test that remembers on the geometry data which plane last rejected it. IsObjectVisible is a
 * cheaper sphere-based test that Draw does not call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BralaVan;
using Delta.Graphics;
using Delta.ContentSystem.Graphics;
using Delta.Rendering.Basics.Drawing;
using Delta.Rendering.Basics.Materials;
using Delta.Rendering.Cameras;
using Delta.Rendering.Enums;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Collisions;
using Rectangle = Delta.Utilities.Datatypes.Rectangle;

namespace Delta.Rendering.Models
{
    public class Level
    {
        /// <summary>
        /// Only IsObjectVisible uses these two distances; the half value is both the offset of the
        /// test point ahead of the camera and the radius of the visible sphere around it.
        /// </summary>
        private const float MaxCullDistance = 300;
        private const float HalfMaxCullDistance = 150;
        /// <summary>
        /// While false, Draw renders every mesh and never calls the frustum test.
        /// </summary>
        public bool IsFrustumCullingOn = false;
        public GameCamera levelCamera;

        /// <summary>
        /// Reset at the start of each Draw, so after a call it holds the number of meshes drawn by
        /// that call.
        /// </summary>
        public int RenderedMeshes = 0;
        public int RenderedPolygons = 0;

        public List<Mesh> levelMeshes;

        public Level(string setLevelName, string setShadowMapName)
            : this(new LevelData(setLevelName), setShadowMapName)
        {
        }

        public Level(LevelData setLevelData, string setShadowMapName)
        {
            levelMeshes = new List<Mesh>();

            foreach (MeshData meshData in setLevelData.optimizedMeshes)
            {
                // Read before the overwrite below so the shadow-pass material can still use the
                // mesh's own shader.
                string originalShaderName = meshData.Material.ShaderName;
                // Any shader name containing "AlphaTest" gets the alpha-test variant; for example
                // "Foo_AlphaTest" maps to the alpha-test shadow shader and "Foo" to the plain one.
                string newShaderName = meshData.Material.ShaderName.Contains("AlphaTest") ? "TexturedShader3DLightMapAlphaTestUseShadow" : "TexturedShader3DLightMapUseShadow";

                meshData.Material.ShaderName = newShaderName;

                Mesh mesh = new Mesh(meshData);

                // Every level mesh samples the same shadow render target.
                mesh.Material.ShadowMap = ShadowManager.ShadowRenderTarget;

                if (!Settings.UseAdvancedShaderFeatures)
                {
                    mesh.Material.DrawLayer = RenderLayer.Normal;
                }

                // The shadow-pass material reuses the original shader, diffuse map and light map,
                // and is drawn on the layer with depth.
                var shadowMaterial = new Material2D(new MaterialData {ShaderName = originalShaderName, DiffuseMapName = meshData.Material.DiffuseMapName, LightMapName = meshData.Material.LightMapName});
                shadowMaterial.DrawLayer = Enums.RenderLayer.NormalWithDepth;

                mesh.AddAdditionalDrawMaterialForPass(shadowMaterial, Enums.RenderPasses.ShadowPass);
                // The scene pass uses the mesh's main material instance itself, so later changes
                // to mesh.Material's settings also affect this pass.
                mesh.AddAdditionalDrawMaterialForPass(mesh.Material, Enums.RenderPasses.ScenePass);

                levelMeshes.Add(mesh);
            }

            // Without camera data levelCamera stays null.
            if (setLevelData.cameraData != null)
                levelCamera = new GameCamera(setLevelData.cameraData.Path);
        }

        public void Draw(ref Matrix drawMatrix)
        {
            RenderedMeshes = 0;
            foreach (Mesh curMesh in levelMeshes)
            {
                // The mesh position used for culling is its PositionOffset plus the draw matrix
                // translation; the box is only offset, never rotated or scaled. Because of
                // short-circuit evaluation, the frustum test runs only while culling is on.
                if (!IsFrustumCullingOn || IsInsideViewFrustum(curMesh, BaseCamera.Current, curMesh.PositionOffset + drawMatrix.Translation))
                {
                    RenderedMeshes++;
                    // Drawn with no bone matrices and an unused blend color.
                    curMesh.Draw(ref drawMatrix, null, PreciseColor.Unused);
                }
            }
        }


        private bool IsObjectVisible(Mesh mesh, Vector worldPosition)
        {

            if (!IsFrustumCullingOn)
                return true;

            BaseCamera camera = BaseCamera.Current;

            //first check if we are inside the radius of the camera
            float distanceToObject = Vector.Distance(camera.Position, worldPosition);
            // Anything farther than 300 units from the camera is rejected before the view test.
            if (distanceToObject > MaxCullDistance)
                return false;

            // Let's check if it is inside our view frustum, not an ideal choice but is quick and might be "good enough!"

            Vector lookDirection = Vector.Normalize(camera.LookDirection);
            // Visibility is approximated by a sphere of radius 150 centred 150 units along the
            // look direction. An object 200 units straight ahead with radius 10 gives 50 - 150 -
            // 10 = -110, so it is visible. The same object 100 units behind gives 250 - 150 - 10 =
            // 90, so it is hidden.
            Vector positionCameraRayCheck = camera.Position + lookDirection * HalfMaxCullDistance;

            float meshRadius = mesh.Geometry.Data.BoundingSphere.Radius;
            float cameraToViewFrustumDistanceMinus = Vector.Distance(positionCameraRayCheck, worldPosition) - HalfMaxCullDistance - meshRadius;

            if (cameraToViewFrustumDistanceMinus > 0)
                return false;

            return true;
        }

        public static bool IsInsideViewFrustum(Mesh mesh, BaseCamera currentCamera, Vector meshPosition)
        {
            Vector v = Vector.Zero;

            BoundingBox boundingBox = mesh.Geometry.Data.BoundingBox;
            // Indices 0 to 2 hold the box maximum X, Y and Z, and 3 to 5 hold the minimum, all
            // shifted by meshPosition; the camera's lookup table picks from these to build one
            // corner per plane.
            float[] x = { boundingBox.Max.X + meshPosition.X, boundingBox.Max.Y + meshPosition.Y, boundingBox.Max.Z + meshPosition.Z, boundingBox.Min.X + meshPosition.X, boundingBox.Min.Y + meshPosition.Y, boundingBox.Min.Z + meshPosition.Z };
            Plane[] plane = currentCamera.ViewFrustum;

            // Keep track of plane id - check that one first next time (cheaper - reduce loop calls)
            byte firstPlaneId = mesh.Geometry.Data.CheckFirstPlaneId;

            // The plane remembered from the previous rejection is tested first, so a mesh that
            // stays culled usually exits after a single plane.
            v.X = x[currentCamera.VertexLookupTable[firstPlaneId, 0]];
            v.Y = x[currentCamera.VertexLookupTable[firstPlaneId, 1]];
            v.Z = x[currentCamera.VertexLookupTable[firstPlaneId, 2]];

            // Do check on all 6 planes!

            if (plane[firstPlaneId].DotCoordinate(v) < -0.001f)
                return false;

            // Each of the six planes is visited once, skipping the one already tested above.
            for (byte i = 0; i < 6; ++i)
            {
                // Do not check the first one again.

                if (i != firstPlaneId)
                {
                    v.X = x[currentCamera.VertexLookupTable[i, 0]];
                    v.Y = x[currentCamera.VertexLookupTable[i, 1]];
                    v.Z = x[currentCamera.VertexLookupTable[i, 2]];


                    if (plane[i].DotCoordinate(v) < -0.001f)
                    {
                        // Stores the rejecting plane on the geometry data so the next call for
                        // this geometry starts with it.
                        mesh.Geometry.Data.CheckFirstPlaneId = i;

                        return false;
                    }
                }
            }

            // Reached only when no plane rejected its chosen corner.
            return true;
        }
    }
}
