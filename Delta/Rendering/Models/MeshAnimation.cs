/*
 * Pairs a name with content-system animation data loaded by content name. The static Cache turns
 * one combined string into a list of MeshAnimation objects, one per name that StringHelper splits
 * out, and disposes every object in a list when the cache discards it.
 */
using System.Collections.Generic;
using Delta.Utilities.Helpers;
using Delta.ContentSystem.Graphics.Animation;
using Delta.Utilities.Helpers.CacheHelper;
using Delta.ContentSystem.Graphics;
namespace Delta.Rendering.Models
{
    public class MeshAnimation
    {
        private static List<MeshAnimation> CreateMeshAnimations(string combinedAnimatioNames)
        {
            string[] animationNames = StringHelper.SplitStringToStringList(combinedAnimatioNames);
            List<MeshAnimation> meshAnimations = new List<MeshAnimation>();
            foreach (string animationName in animationNames)
            {
                meshAnimations.Add(new MeshAnimation(animationName));
            }
            return meshAnimations;
        }

        private static void DisposeMeshAnimations(List<MeshAnimation> meshAnimations)
        {
            foreach (MeshAnimation meshAnimation in meshAnimations)
            {
                meshAnimation.Dispose();
            }
        }

        public string Name { get; private set; }
        public Delta.ContentSystem.Graphics.AnimationData AnimationData { get; private set; }

        public MeshAnimation(string contentName)
            : this(new MeshAnimationData(contentName))
        {
        }

        /// <summary>
        /// Name comes from the loaded MeshAnimationData's Name.
        /// </summary>
        public MeshAnimation(MeshAnimationData setData)
            : this(setData.Name, setData.Animation)
        {
        }

        private MeshAnimation(string setName, Delta.ContentSystem.Graphics.AnimationData setAnimationData)
        {
            Name = setName;
            AnimationData = setAnimationData;
        }

        public void Dispose()
        {
            // Only the animation reference is dropped; Name stays set, and a disposed object
            // reports null AnimationData.
            AnimationData = null;
        }

        public static SimpleCache<string, List<MeshAnimation>> Cache = new SimpleCache<string, List<MeshAnimation>>(CreateMeshAnimations, DisposeMeshAnimations);
    }
}
