namespace Delta.Rendering.Models.Animations
{
	using System.Collections.Generic;

	using Delta.ContentSystem.Graphics;
	using Delta.Utilities.Helpers;
	using Delta.Utilities.Xml.Wrapper;

/// <summary>
/// Used once to create Animation Sets for models and as a container for activation animations
/// Represents the set up of an animation from a trackset which lays out all attributes for an animation.
/// </summary>
public class AnimationData
{
    #region Instance Fields

    /// <summary>
    /// Relative weight used by GetNext in Random mode; the default is 100.
    /// </summary>
    public float RandomFactor;
    internal int FramesCount;
    internal int FrameIndex;

    internal int NextFrameIndex;
    internal float FrameTimer;
    public int RootBoneIndex;
    /// <summary>
    /// Indexed by absolute bone index and allocated on first update; only the bones of this clip's
    /// body part are written.
    /// </summary>
    internal AnimationBoneData[] BoneData;
    /// <summary>
    /// Absolute frame numbers at which the frame trigger starts; compared with StartFrame plus
    /// FrameIndex.
    /// </summary>
    public IList<IntWrapper> FrameStartIndices;
    public IList<IntWrapper> FrameStopIndices;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="AnimationData"/> class. 
    /// </summary>
    /// <param name="startFrame">
    /// The start frame.
    /// </param>
    /// <param name="endFrame">
    /// The end frame.
    /// </param>
    public AnimationData(int startFrame, int endFrame)
		: this(startFrame, endFrame, false)
	{
	}

	/// <summary>
	/// Initializes a new instance of the AnimationData.
	/// </summary>
    /// <param name="startFrame">
    /// The start frame.
    /// </param>
    /// <param name="endFrame">
    /// The end frame.
    /// </param>
    /// <param name="looped">
    /// The looped.
    /// </param>
    public AnimationData(int startFrame, int endFrame, bool looped)
		: this(startFrame, endFrame, looped, 0.0f)
	{
	}

    /// <summary>
    /// Initializes a new instance of the AnimationData.
    /// </summary>
    /// <param name="startFrame">
    /// The start frame.
    /// </param>
    /// <param name="endFrame">
    /// The end frame.
    /// </param>
    /// <param name="looped">
    /// The looped.
    /// </param>
    /// <param name="blendFactor">
    /// The blend factor.
    /// </param>
    public AnimationData(int startFrame, int endFrame, bool looped, float blendFactor)
		: this(startFrame, endFrame, looped, blendFactor, AnimationBodyParts.All)
	{
	}

    /// <summary>
    /// Initializes a new instance of the AnimationData.
    /// </summary>
    /// <param name="startFrame">
    /// The start frame.
    /// </param>
    /// <param name="endFrame">
    /// The end frame.
    /// </param>
    /// <param name="looped">
    /// The looped.
    /// </param>
    /// <param name="blendFactor">
    /// The blend factor.
    /// </param>
    /// <param name="animationBodyPart">
    /// The animation body part.
    /// </param>
    public AnimationData(int startFrame, int endFrame, bool looped, float blendFactor, AnimationBodyParts animationBodyPart)
		: this(startFrame, endFrame, looped, blendFactor, animationBodyPart, 100.0f, 30.0f)
	{
	}

    public AnimationData(int startFrame, int endFrame, bool looped, float blendFactor, AnimationBodyParts animationBodyPart, float randomFactor)
		: this(startFrame, endFrame, looped, blendFactor, animationBodyPart, randomFactor, 30.0f)
	{
	}

    /// <summary>
    /// Initializes a new instance of the AnimationData.
    /// </summary>
    public AnimationData(int startFrame, int endFrame, bool looped, float blendFactor, AnimationBodyParts animationBodyPart, float randomFactor, float defaultFrameRate)
    {
        this.Name = "Default";
        this.StartFrame = startFrame;
        this.EndFrame = endFrame;
        // EndFrame is exclusive: frames 10 to 40 give 30 frames.
        this.FramesCount = endFrame - startFrame;
       
        this.FrameStartIndices = new List<IntWrapper>();
        this.FrameStopIndices = new List<IntWrapper>();

        if (this.FramesCount <= 0)
        {
            // The name here is always "Default", since the group sets the real name only after
            // construction.
            Log.Warning("Thie given animation (Name: " + this.Name + ") frames are invalid. (Startframe: " + this.StartFrame + " Endframe: " + this.EndFrame + ")");
        }

        this.Looped = looped;
        this.BlendFactor = blendFactor;
        this.RandomFactor = randomFactor;
        this.DefaultFrameRate = defaultFrameRate;
        this.AnimationBodyPart = animationBodyPart;

        this.FrameRate = this.DefaultFrameRate;
        this.BoneData = null;
        this.FrameTimer = 0.0f;
        this.FrameIndex = 0;
        // NextFrameIndex is kept one ahead of FrameIndex and wraps only for looping clips.
        this.NextFrameIndex = 1;
        this.Finished = false;
	}

	#endregion

	#region Properties

	public string Name { get; set; }
    public int StartFrame { get; private set; }
	public int EndFrame { get; private set; }
	public bool Looped { get; private set; }
	public AnimationBodyParts AnimationBodyPart { get; private set; }

	public int AnimationBodyPartAsInt
	{
		get { return (int)AnimationBodyPart; }
	}

	/// <summary>
	/// A fade time in seconds, compared with the accumulated blending time in Animation.Update.
	/// </summary>
	public float BlendFactor { get; internal set; }
	public float FrameRate { get; internal set; }
	public float DefaultFrameRate { get; private set; }

	public bool Finished { get; internal set; }

	#endregion
}
}
