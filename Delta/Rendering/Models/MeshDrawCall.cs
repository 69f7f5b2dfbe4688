/*
 * Holds one queued mesh draw: the mesh, its transform, and either a custom material or bone
 * matrices with blend and emissive colors. Each constructor fills one of the two variants and sets
 * the other to null or unused. DrawWithPass uses those null checks to choose the material and the
 * draw overload.
 */
using Delta.Rendering;
using Delta.Utilities.Datatypes;

namespace Delta.Rendering.Models
{
    public class MeshDrawCall
    {
        public Mesh Mesh;
        /// <summary>
        /// A field rather than a property so DrawWithPass can pass it by ref; it already includes
        /// the mesh's PositionOffset.
        /// </summary>
        public Matrix DrawMatrix;
        public Matrix[] FinalBoneMatrices;
        public PreciseColor BlendColor;
        public PreciseColor EmissiveColor;
        public BaseMaterial CustomDrawMaterial;

        public MeshDrawCall(Mesh setMesh, Matrix setCustomDrawTransformation, BaseMaterial setCustomDrawMaterial)
        {
            Mesh = setMesh;
            DrawMatrix = setCustomDrawTransformation;
            CustomDrawMaterial = setCustomDrawMaterial;
            FinalBoneMatrices = null;
            BlendColor = PreciseColor.Unused;
            EmissiveColor = PreciseColor.Unused;
        }

        public MeshDrawCall(Mesh setMesh, Matrix setCustomDrawTransformation, Matrix[] setFinalBoneMatrices, PreciseColor setBlendColor, PreciseColor setEmissiveColor)
        {
            Mesh = setMesh;
            DrawMatrix = setCustomDrawTransformation;
            FinalBoneMatrices = setFinalBoneMatrices;
            BlendColor = setBlendColor;
            EmissiveColor = setEmissiveColor;
            CustomDrawMaterial = null;
        }
    }
}
