/*
 * Wraps a Geometry and a material and draws them, either immediately or by queueing a MeshDrawCall
 * while the static IsGatherMode flag is set. Queued calls go to the static DrawCallList, and
 * DrawWithPass later replays one, choosing the material from the current render pass and the
 * per-pass dictionary. Meshes can come from content by name, through the static cache or a
 * MeshData, or from factory methods. The factories build primitive geometry in the vertex format
 * of the shader named by the material data. A non-zero PositionOffset is added to the translation
 * of every transform passed to the Draw overloads that take one.
 */
using System.Collections.Generic;
using Delta.Graphics;
using Delta.ContentSystem.Graphics;
using Delta.Rendering.Basics.Drawing;
using Delta.Rendering.Basics.Materials;
using Delta.Rendering.Cameras;
using Delta.Rendering.Enums;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers.CacheHelper;
using Rectangle = Delta.Utilities.Datatypes.Rectangle;

namespace Delta.Rendering.Models
{
    public class Mesh
    {

        /// <summary>
        /// Grows by the geometry's polygon count on each call of the four-argument Draw, whether
        /// that call draws or queues; the custom-material Draw, DrawCentered and DrawWithPass do
        /// not add to it.
        /// </summary>
        public static int PolygonsRenderedThisFrame;
        /// <summary>
        /// General cache.
        /// </summary>
        public static SimpleCache<string, Mesh> Cache = new SimpleCache<string, Mesh>(CreateMesh, DisposeMesh);
        /// <summary>
        /// Computed once in the constructor so the Draw overloads copy the matrix only when there
        /// is an offset to add.
        /// </summary>
        private bool hasPositionOffset = false;

        #region Initialize

        /// <summary>
        /// Creates a mesh.
        /// </summary>
        /// <param name="meshName">The graphical path.</param>
        /// <returns>The created mesh.</returns>
        private static Mesh CreateMesh(string meshName)
        {
            return new Mesh(meshName);
        }

        /// <summary>
        /// Disposes a mesh.
        /// </summary>
        /// <param name="mesh">The mesh to dispose.</param>
        private static void DisposeMesh(Mesh mesh)
        {
            mesh.Dispose();
        }

        public static Mesh CreatePlane(string setName, float setWidth, float setDepth, MaterialData setMaterialData)
        {
            // The shader is created only to read its vertex format, so the generated vertices
            // match what the material's shader expects. Like every factory here, this one uses no
            // position offset and makes the mesh drawable.
            var shaderForVertexFormat = Shader.Create(setMaterialData.ShaderName);
            var geoData = GeometryData.CreatePlane(shaderForVertexFormat.VertexFormat, setWidth, setDepth);
            return new Mesh(setName, geoData, setMaterialData, Vector.Zero, true);
        }

        public static Mesh CreateSegmentedPlane(string setName, float setWidth, float setDepth, int setSegments, MaterialData setMaterialData)
        {
            var shaderForVertexFormat = Shader.Create(setMaterialData.ShaderName);
            var geoData = GeometryData.CreateSegmentedPlane(shaderForVertexFormat.VertexFormat, setWidth, setDepth, setSegments);
            return new Mesh(setName, geoData, setMaterialData, Vector.Zero, true);
        }


        /// <summary>
        /// Creates a new box mesh.
        /// </summary>
        /// <param name="setName">The name of the mesh.</param>
        /// <param name="setWidth">The width of the mesh.</param>
        /// <param name="setDepth">The depth of the mesh.</param>
        /// <param name="setHeight">The height of the mesh.</param>
        /// <param name="setMaterialData">The material data of the mesh.</param>
        /// <returns></returns>
        public static Mesh CreateBox(string setName, float setWidth, float setDepth, float setHeight, MaterialData setMaterialData)
        {
            var shaderForVertexFormat = Shader.Create(setMaterialData.ShaderName);
            var geoData = GeometryData.CreateBox(shaderForVertexFormat.VertexFormat, setWidth, setDepth, setHeight);
            return new Mesh(setName, geoData, setMaterialData, Vector.Zero, true);
        }

        public static Mesh CreateInnerBox(string setName, float setWidth, float setDepth, float setHeight, MaterialData setMaterialData)
        {
            var shaderForVertexFormat = Shader.Create(setMaterialData.ShaderName);
            // Unlike CreateBox, this builds its geometry with GeometryData.CreateCube.
            var geoData = GeometryData.CreateCube(shaderForVertexFormat.VertexFormat, setWidth, setDepth, setHeight);
            return new Mesh(setName, geoData, setMaterialData, Vector.Zero, true);
        }

        public static Mesh CreateSphere(string setName, float setRadius, MaterialData setMaterialData)
        {
            var shaderForVertexFormat = Shader.Create(setMaterialData.ShaderName);
            var geoData = GeometryData.CreateSphere(shaderForVertexFormat.VertexFormat, setRadius, Color.White);
            return new Mesh(setName, geoData, setMaterialData, Vector.Zero, true);
        }

        public static Mesh CreateCapsule(string setName, float setDiameter, float setLength, MaterialData setMaterialData)
        {
            var shaderForVertexFormat = Shader.Create(setMaterialData.ShaderName);
            var geoData = GeometryData.CreateCapsule(shaderForVertexFormat.VertexFormat, setDiameter, setLength, Color.White);
            return new Mesh(setName, geoData, setMaterialData, Vector.Zero, true);
        }

        public static Mesh CreateCylinder(string setName, float setHeight, float setRadius, MaterialData setMaterialData)
        {
            var shaderForVertexFormat = Shader.Create(setMaterialData.ShaderName);
            var geoData = GeometryData.CreateCylinder(shaderForVertexFormat.VertexFormat, setHeight, setRadius, Color.White);
            return new Mesh(setName, geoData, setMaterialData, Vector.Zero, true);
        }


        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the mesh.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the base mesh of this mesh. Is shared between all meshes with the same graphical path.
        /// </summary>
        public Geometry Geometry { get; private set; }

        public Vector PositionOffset
        {
            get; private set;
        }

        public bool IsHidden { get; set; }
        public bool Drawable { get; private set; }
        public bool IsDisposed { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a mesh by a graphical path. The mesh will be loaded from disk and it's material will be created with the default shader. 
        /// </summary>
        /// <param name="contentName">The graphical path.</param>
        public Mesh(string contentName)
            : this(contentName, true)
        {
            
        }

        /// <summary>
        /// Creates a mesh by a graphical path. The mesh will be loaded from disk. you specify if you want to have it all drawable or not.
        /// The materialsetting is normally the defaultMaterial. 
        /// </summary>
        /// <param name="contentName">The graphical path.</param>
        /// <param name="drawable"></param>
        public Mesh(string contentName, bool drawable)
            : this(new MeshData(contentName), drawable)
        {
        }


        public Mesh(MeshData setData, bool drawable)
            : this(setData.Name, setData.Geometry, setData.Material, setData.PositionOffset, drawable)
        {
        }

        public Mesh(MeshData setData)
            : this(setData.Name, setData.Geometry, setData.Material, setData.PositionOffset, true)
        {
        }

        private Mesh(string setName, GeometryData setGeometryData, MaterialData setMaterialData, Vector setPositionOffset, bool drawable)
        {
            // Do a quick sanity check if something is wrong.

            if (setGeometryData == null || setMaterialData == null)
            {
                MaterialData defaultMaterial = new MaterialData();
                BaseMaterial tempMaterial = new Material(defaultMaterial);
                // The fallback box uses the vertex format of the default material's shader so the
                // geometry and material agree.
                GeometryData boxBaby = GeometryData.CreateBox(tempMaterial.shader.VertexFormat, 1.0f);
                setName += "_Failed";

                setGeometryData = boxBaby;
                setMaterialData = defaultMaterial;
            }

            Name = setName;
            Drawable = drawable;

            // Create and init a new geometry.

            Geometry = Geometry.Create(setGeometryData);

            // Set position offset for mesh (from obj file for instance).

            PositionOffset = setPositionOffset;

            // An exact comparison with zero, so any non-zero component, however small, turns on
            // the offset path in Draw.
            hasPositionOffset = PositionOffset.X != 0f || PositionOffset.Y != 0f ||
                                   PositionOffset.Z != 0f;

            // Create Material if this mesh should be drawable!

            if (drawable)
            {
                Material = new Material(setMaterialData);
                AddtionalPassMaterials = new Dictionary<RenderPasses, BaseMaterial>();
            }


            IsDisposed = false;

            // Maps each bone Id to its position in the Bones list; ids 5 and 7, for example,
            // become 5→0 and 7→1. Dictionary.Add throws on a repeated Id. The map stays null when
            // the geometry has no bones.
            if (Geometry.Data.Bones != null)
            {
                BoneIdToIndexMapping = new Dictionary<int, int>();
                var boneIndex = 0;
                foreach (var bone in Geometry.Data.Bones)
                {
                    BoneIdToIndexMapping.Add(bone.Id, boneIndex);
                    boneIndex++;
                }
            }
        }

        #endregion

        public BaseMaterial Material;

        public Dictionary<int, int> BoneIdToIndexMapping;

        #region MultiPassMaterial Support
        /// <summary>
        /// Holds at most one material per render pass; DrawWithPass reads it for every pass except
        /// the scene pass.
        /// </summary>
        public Dictionary<RenderPasses, BaseMaterial> AddtionalPassMaterials;
        public void AddAdditionalDrawMaterialForPass(BaseMaterial material, RenderPasses pass)
        {
            // The indexer replaces any material already registered for the same pass.
            AddtionalPassMaterials[pass] = material;
        }
        #endregion

        /// <summary>
        /// Static, so switching it affects every mesh: while true, Draw calls only enqueue work for
        /// DrawWithPass.
        /// </summary>
        public static bool IsGatherMode = false;
        /// <summary>
        /// Cycled with a modulo of the array length, so the eleventh line reuses the first color.
        /// </summary>
        private static readonly Color[] BoneColors = new[] { Color.Blue, Color.Red, Color.Yellow, Color.White, Color.Teal, Color.Brown, Color.Orange, Color.LightBlue, Color.Green, Color.Purple };
        public void Draw(Matrix[] finalBoneMatrices)
        {
            // Draws with the identity transform, so only PositionOffset moves the mesh, and with
            // unused blend and emissive colors.
            Draw(ref Matrix.Identity, finalBoneMatrices, PreciseColor.Unused, PreciseColor.Unused);
        }

        /// <summary>
        /// Draws the mesh with a custom transformation.
        /// </summary>
        /// <param name="customDrawTransformation">The polyDrawTransformation of the mesh. This is a PolygonDrawTransformation.</param>
        /// <param name="finalBoneMatrices"> </param>
        /// <param name="blendColor"> </param>
        public void Draw(ref Matrix customDrawTransformation, Matrix[] finalBoneMatrices, PreciseColor blendColor)
        {
            // The emissive color is always Unused here.
            Draw(ref customDrawTransformation, finalBoneMatrices, blendColor, PreciseColor.Unused); 
        }

        /// <summary>
        /// Draws the mesh with a custom material (not using the materials currently set with AddAdditionalMaterialForPass)
        /// </summary>
        public void Draw(ref Matrix customDrawTransformation, BaseMaterial customDrawMaterial)
        {
            if (hasPositionOffset)
            {
                // Works on a copy so the caller's matrix does not receive the offset.
                Matrix drawTransformation = customDrawTransformation;
                drawTransformation.Translation += PositionOffset;
                // The queued call stores the transform with PositionOffset, as a direct draw uses it.
                if (IsGatherMode)
                {
                    // The queued call keeps the custom material; DrawWithPass uses it only during
                    // the scene pass.
                    MeshDrawCall drawCall = new MeshDrawCall(this, drawTransformation, customDrawMaterial);
                    DrawCallList.Enqueue(drawCall);
                    return;
                }
                else
                {
                    customDrawMaterial.Draw(Geometry, ref drawTransformation);
                }
                return;
            }
            else
            {
                if (IsGatherMode)
                {
                    MeshDrawCall drawCall = new MeshDrawCall(this, customDrawTransformation, customDrawMaterial);
                    DrawCallList.Enqueue(drawCall);
                    return;
                }
                else
                {
                    customDrawMaterial.Draw(Geometry, ref customDrawTransformation);
                }
            }
        }

        /// <summary>
        /// The main draw path, used by the other overloads that take bone matrices, with the same
        /// offset and gather-mode handling as the custom-material overload.
        /// </summary>
        public void Draw(ref Matrix customDrawTransformation, Matrix[] finalBoneMatrices, PreciseColor blendColor, PreciseColor emissiveColor)
        {
            if (hasPositionOffset)
            {
                Matrix drawTransformation = customDrawTransformation;
                drawTransformation.Translation += PositionOffset;
                if (IsGatherMode)
                {
                    MeshDrawCall drawCall = new MeshDrawCall(this, drawTransformation, finalBoneMatrices, blendColor, emissiveColor);
                    DrawCallList.Enqueue(drawCall);
                }
                else
                {
                    Material.Draw(Geometry, ref drawTransformation, finalBoneMatrices, blendColor, emissiveColor);
                }
            }
            else
            {
                if (IsGatherMode)
                {
                    MeshDrawCall drawCall = new MeshDrawCall(this, customDrawTransformation, finalBoneMatrices, blendColor, emissiveColor);
                    DrawCallList.Enqueue(drawCall);
                }
                else
                {
                    Material.Draw(Geometry, ref customDrawTransformation, finalBoneMatrices, blendColor, emissiveColor);
                }
            }
            // Counted in both modes, so a queued call is counted when queued, not when it is
            // replayed.
            PolygonsRenderedThisFrame += Geometry.Data.PolygonCount;
        }

        /// <summary>
        /// A first-in first-out queue shared by all meshes; entries are replayed through
        /// DrawWithPass.
        /// </summary>
        public static Queue<MeshDrawCall> DrawCallList = new Queue<MeshDrawCall>();

        public static void DrawWithPass(MeshDrawCall meshDrawCall)
        {
            var mesh = meshDrawCall.Mesh;

            BaseMaterial material;
            // A custom material from the queued call takes precedence over the mesh's own
            // material.
            if (meshDrawCall.CustomDrawMaterial == null)
            {
                material = mesh.Material;
            }
            else
            {
                material = meshDrawCall.CustomDrawMaterial;
            }

            bool changeMaterial = false;

            // Only the scene pass draws the material picked above. Any other pass looks up the
            // mesh's per-pass material, and the mesh is skipped for that pass if none is
            // registered. For a Level mesh during ShadowPass, this draws the shadow material with
            // the original shader.
            if (MaterialManager.RenderPass == Enums.RenderPasses.ScenePass)
            {
                changeMaterial = true;
            }
            else
            {
                changeMaterial = mesh.AddtionalPassMaterials.TryGetValue(MaterialManager.RenderPass, out material);
            }

            if (changeMaterial)
            {
                // A call without bone matrices takes the simpler overload, which has no blend or
                // emissive color; a four-argument call made with null bones therefore loses its
                // colors here.
                if (meshDrawCall.FinalBoneMatrices == null)
                {
                    material.Draw(mesh.Geometry, ref meshDrawCall.DrawMatrix);
                }
                else
                {
                    material.Draw(mesh.Geometry, ref meshDrawCall.DrawMatrix, meshDrawCall.FinalBoneMatrices, meshDrawCall.BlendColor, meshDrawCall.EmissiveColor);
                }
            }
        }
        
        #region Draw

        /// <summary>
        /// Draws the mesh centered.
        /// </summary>
        /// <param name="finalBoneMatrices"> </param>
        public void DrawCentered(Matrix[] finalBoneMatrices)
        {
            // Draws immediately with the identity transform, bypassing gather mode, PositionOffset
            // and the polygon counter.
            Material.Draw(Geometry, ref Matrix.Identity, finalBoneMatrices, PreciseColor.Unused, PreciseColor.Unused);
        }
        #endregion

        /// <summary>
        /// Draws a line from each bone to each of its children. Each end point is the translation
        /// of the bone's bind pose, taken as the inverse of its inverse transform, multiplied by
        /// that bone's final matrix. Bones[childBoneId] and finalBoneMatrix[bone.Id] both index by
        /// Id, so each Id must equal the bone's position in the list.
        /// </summary>
        public void DebugShowSkeleton(ref Matrix drawTransformation, Matrix[] finalBoneMatrix)
        {
            var boneColorIndex = 0;
            foreach (var bone in Geometry.Data.Bones)
            {
                foreach (var childBoneId in bone.ChildrenIds)
                {
                    var poseMatrix = bone.InverseTransformMatrix.Inverse;
                    // The product is written back into poseMatrix, so the bind-pose value is not
                    // kept.
                    Matrix.Multiply(ref poseMatrix, ref finalBoneMatrix[bone.Id], ref poseMatrix);

                    var childPosition = Geometry.Data.Bones[childBoneId].InverseTransformMatrix.Inverse;
                    Matrix.Multiply(ref childPosition, ref finalBoneMatrix[childBoneId], ref childPosition);
                    Line.Draw(poseMatrix.Translation, childPosition.Translation, BoneColors[boneColorIndex % BoneColors.Length]);

                    // The color advances per drawn line, not per bone, so a bone's child links get
                    // different colors.
                    boneColorIndex++;
                }
            }
        }

        /// <summary>
        /// Same drawing as the overload above, using the matrices held by the geometry instead of
        /// caller-supplied ones.
        /// </summary>
        public void DebugShowSkeleton(ref Matrix drawTransformation)
        {
            var boneColorIndex = 0;
            foreach (var bone in Geometry.Data.Bones)
            {
                foreach (var childBoneId in bone.ChildrenIds)
                {
                    var poseMatrix = bone.InverseTransformMatrix.Inverse;
                    Matrix.Multiply(ref poseMatrix, ref Geometry.FinalBoneMatrices[bone.Id], ref poseMatrix);

                    var childPosition = Geometry.Data.Bones[childBoneId].InverseTransformMatrix.Inverse;
                    Matrix.Multiply(ref childPosition, ref Geometry.FinalBoneMatrices[childBoneId], ref childPosition);
                    Line.Draw(poseMatrix.Translation, childPosition.Translation, BoneColors[boneColorIndex % BoneColors.Length]);

                    boneColorIndex++;
                }
            }
        }

        #region Dispose
        public void Dispose()
        {
            // Only sets the flag; geometry and material references are kept.
            IsDisposed = true;
        }
        #endregion
    }
}
