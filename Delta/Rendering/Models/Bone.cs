using Delta.ContentSystem.Graphics;
using Delta.Utilities.Datatypes;
using Delta.Utilities.Datatypes.Collisions;
using Rectangle=Delta.Utilities.Datatypes.Rectangle;

namespace Delta.Rendering.Models
{
    /// <summary>
    /// A node of a skeleton hierarchy with its bind pose.
    /// </summary>
    public class Bone
    {
        /// <summary>
        /// Gets the name of this bone.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the parent bone of this bone.
        /// </summary>
        /// <remarks>null, if this bone is a root bone.</remarks>
        public Bone Parent { get; private set; }

        /// <summary>
        /// Gets the bones matrix in the binding position. Relative to the bind space of its parent.
        /// </summary>
        public Matrix InitialMatrix { get; private set; }

        /// <summary>
        /// Creates a new bone.
        /// </summary>
        /// <param name="setParentBone">The parent bone.</param>
        /// <param name="setMatrix">The binding position.</param>
        /// <param name="setName">The name.</param>
        public Bone(Bone setParentBone, Matrix setMatrix, string setName)
        {
            InitialMatrix = setMatrix;
            Parent = setParentBone;
            Name = setName;
        }

        public override string ToString()
        {
            return "Bone: Name=" + Name;  
        }
    }
}
