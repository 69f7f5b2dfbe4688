using System.Collections.Generic;
namespace Delta.Rendering.Models
{
    /// <summary>
    /// Loader which is meant to keep track of how many instances of a Mesh are present.
    /// It will also ensure that meshes with the same name will not be loaded multiple times.
    /// </summary>
    internal class MeshLoader
    {
        /// <summary>
        /// Pairs one shared Mesh with the number of users holding it.
        /// </summary>
        private class MeshReference
        {
            public int ReferenceCount;
            public Mesh Mesh;

            public MeshReference(Mesh mesh, int initialReferenceCount)
            {
                Mesh = mesh;
                ReferenceCount = initialReferenceCount;
            }
        }

        private static Dictionary<string, MeshReference> meshMap = new Dictionary<string, MeshReference>();
        public static Mesh CreateMesh(string meshName)
        {
            return CreateMesh(meshName, false);
        }

        public static Mesh CreateMesh(string meshName, bool preload)
        {
            MeshReference meshReference;
            if (meshMap.TryGetValue(meshName, out meshReference))
            {
                // A repeated name returns the same Mesh and counts one more user.
                meshReference.ReferenceCount++;
                return meshReference.Mesh;
            }
            else
            {
                // A preloaded mesh starts with a count of zero, because no user holds it yet.
                meshReference = new MeshReference(new Mesh(meshName), preload ? 0 : 1);
                meshMap.Add(meshName, meshReference);
                return meshReference.Mesh;
            }
        }

        /// <summary>
        /// Only lowers the count; the entry stays in the map at zero or below, and an unknown name
        /// does nothing.
        /// </summary>
        public static void DisposeMesh(string meshName)
        {
            MeshReference meshReference;
            if (meshMap.TryGetValue(meshName, out meshReference))
            {
                meshReference.ReferenceCount--;
            }
        }
    }
}
