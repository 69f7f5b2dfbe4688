/*
 * Describes one animation clip: its frame range, looping, blend factor, random weight and frame
 * rate, plus counters for its playback position. Every constructor chains into the six-argument
 * one, which fills the gaps with not looped, blend 0, random factor 1 and 30 frames per second,
 * and starts playback at frame index 0, not finished.
 */
using System.Collections.Generic;
using Delta.ContentSystem.Graphics;
using Delta.Utilities.Helpers;
using Delta.Utilities.Xml;
namespace Delta.Rendering.Models
{
   public class AnimationData
    {
        public string Name { get; set; }

        public int StartFrame { get; set; }
        public int EndFrame { get; set; }
        public bool Looped { get; private set; }
        public float BlendFactor { get; internal set; }
        public float FrameRate { get; set; }
        public float DefaultFrameRate { get; private set; }
        public List<int> FrameStartIndices;
        public List<int> FrameStopIndices;
        /// <summary>
        /// Weight of this clip when an AnimationGroup picks clips at random; groups sum these
        /// weights, and when the sum is zero they share the weight evenly.
        /// </summary>
        public float RandomFactor;

        internal int FramesCount;
        internal int FrameIndex;
        internal int NextFrameIndex;
        internal float FrameTimer;

        public bool Finished { get; internal set; }
        internal AnimationBoneData[] BoneData = null;

        public AnimationData(int startFrame, int endFrame)
            : this(startFrame, endFrame, false)
        {
        }
        public AnimationData(int startFrame, int endFrame, bool looped)
            : this(startFrame, endFrame, looped, 0.0f)
        {
        }
        public AnimationData(int startFrame, int endFrame, bool looped, float blendFactor)
            : this(startFrame, endFrame, looped, blendFactor, 1.0f, 30.0f)
        {
        }

        public AnimationData(int startFrame, int endFrame, bool looped, float blendFactor, float randomFactor)
            : this(startFrame, endFrame, looped, blendFactor, randomFactor, 30.0f)
        {
        }

        public AnimationData(int startFrame, int endFrame, bool looped, float blendFactor, float randomFactor, float defaultFrameRate)
        {
            // Stays "Default" until an AnimationGroup renames the clip after the group, so the
            // warning below always shows this name.
            Name = "Default";
            StartFrame = startFrame;
            EndFrame = endFrame;
            // Difference of the bounds: 106 to 140 gives 34, and equal bounds give 0, which
            // triggers the warning.
            FramesCount = endFrame - startFrame;
            FrameStartIndices = new List<int>();
            FrameStopIndices = new List<int>();
            // An empty or reversed range only logs a warning; the object is still built with those
            // bounds.
            if (FramesCount <= 0)
            {
                Log.Warning("Thie given animation (Name: " + Name + ") frames are invalid. (Startframe: " + StartFrame + " Endframe: " + EndFrame + ")");
            }
            Looped = looped;
            BlendFactor = blendFactor;
            RandomFactor = randomFactor;
            DefaultFrameRate = defaultFrameRate;
            FrameRate = DefaultFrameRate;

            BoneData = null;

            FrameTimer = 0.0f;
            FrameIndex = 0;
            NextFrameIndex = 1;
            Finished = false;
        }
    }
}
