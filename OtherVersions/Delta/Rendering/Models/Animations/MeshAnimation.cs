/*
 * Holds a named animation loaded from content through MeshAnimationData. A static cache creates
 * entries by content name and disposes them through Dispose.
 */
using Delta.ContentSystem.Graphics.Animation;
using Delta.Utilities.Helpers.CacheHelper;

namespace Delta.Rendering.Models.Animations
{
    public class MeshAnimation
    {
        public static SimpleCache<string, MeshAnimation> Cache = new SimpleCache<string, MeshAnimation>(CreateMeshAnimation, DisposeMeshAnimation);

        private static MeshAnimation CreateMeshAnimation(string animationName)
        {
            return new MeshAnimation(animationName);
        }

        private static void DisposeMeshAnimation(MeshAnimation meshAnimation)
        {
            meshAnimation.Dispose();
        }

        public string Name { get; private set; }
        public ContentSystem.Graphics.AnimationData AnimationData { get; private set; }

        public MeshAnimation(string contentName)
            : this(new MeshAnimationData(contentName))
        {
        }

        public MeshAnimation(MeshAnimationData setData)
            : this(setData.Name, setData.Animation)
        {
        }

        private MeshAnimation(string setName, ContentSystem.Graphics.AnimationData setAnimationData)
        {
            Name = setName;
            AnimationData = setAnimationData;
        }

        public void Dispose()
        {
            // Only releases the animation data reference; Name stays set.
            AnimationData = null;
        }
    }
}
